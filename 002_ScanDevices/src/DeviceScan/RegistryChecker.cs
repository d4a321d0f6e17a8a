/*
 * Finds the device description registered for a serial port name by scanning the subkeys under a
 * fixed HKLM path. For each subkey it reads the DeviceDesc value, then opens that subkey's Device
 * Parameters child. It returns the description as soon as any value there equals the port name. An
 * empty string means there was no match or no base key.
 */
using System;
using Microsoft.Win32;
using System.IO;


namespace DeviceScan
{
    public static class RegistryChecker
    {
        private static string m_basePath = @"SYSTEM\CurrentControlSet\Enum\mxuport\com";
        private static string m_endPath = "Device Parameters";

        /// <summary>
        /// Scratch paths are rewritten on each loop pass; because they are static, all calls share
        /// them.
        /// </summary>
        private static string m_changingPath = String.Empty;
        private static string m_registryPath = String.Empty;

        private static string m_moxaName = "DeviceDesc";

        public static string CheckMoxaName(string portname)
        {
            String desc = String.Empty;
            RegistryKey rkBase = Registry.LocalMachine.OpenSubKey(m_basePath);
            if (rkBase != null)
            {
                string[] regBasesubString = rkBase.GetSubKeyNames();
                if (regBasesubString.Length >= 1)
                {
                    foreach (string sub in regBasesubString)
                    {
                        // Path.Combine joins with a backslash, so the base path plus a subkey
                        // named 0000 gives the key path ending in com\0000.
                        m_changingPath = Path.Combine(m_basePath, sub);
                        rkBase = Registry.LocalMachine.OpenSubKey(m_changingPath);
                        string[] valuesubString = rkBase.GetValueNames();
                        foreach (string value in valuesubString)
                        {
                            if (value == m_moxaName)
                            {
                                // GetValue returns its empty-string default if the value is gone
                                // by the time it is read.
                                desc = rkBase.GetValue(value, "").ToString();
                            }
                        }
                        m_registryPath = Path.Combine(m_changingPath, m_endPath);
                        rkBase = Registry.LocalMachine.OpenSubKey(m_registryPath);                       
                        // Subkeys without a Device Parameters child are skipped.
                        if (rkBase == null)
                        {
                            continue;
                        }
                        valuesubString = rkBase.GetValueNames();
                        m_registryPath = Path.Combine(m_changingPath, m_endPath);
                        rkBase = Registry.LocalMachine.OpenSubKey(m_registryPath);
                        valuesubString = rkBase.GetValueNames();
                        foreach (string value in valuesubString)
                        {
                            String sValue = rkBase.GetValue(value, "").ToString();
                            // The comparison is exact and case-sensitive, so "com3" does not match
                            // "COM3".
                            if (sValue.Equals(portname))
                            {
                                return desc;
                            }                           
                        }
                    }
                }
            }
            return "";
        }
    }
}
