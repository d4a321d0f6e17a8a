using System;
using System.Collections.Generic;

using Microsoft.Win32;

namespace RendaNia
{
    /// <summary>
    /// Reads and writes values under the current user's Run key, so only the current user's startup
    /// entries are affected.
    /// </summary>
    public static class StartupRegistryManager
    {
        /// <summary>
        /// Base key for start up registries.
        /// </summary>
        private static string m_baseKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// Check if current software is found in registry.
        /// </summary>
        public static bool IsRegistryChecked(string softwareName)
        {
            // OpenSubKey returns null when the key does not exist. The resulting exception is
            // caught and reported as false, the same as a missing value.
            try
            {
                // Start up registry sub key.
                RegistryKey registryKeyStartup = Registry.CurrentUser.OpenSubKey(m_baseKey);

                // Check if value is not null -> registry exists.
                if (registryKeyStartup.GetValue(softwareName) != null)
                {
                    return true; // found in registry.
                }
            }
            catch (Exception)
            {
                return false; // could not find registry.
            }

            return false; // could not find registry.
        }

        /// <summary>
        /// Create new software registry.
        /// </summary>
        public static bool SetStartupProjectRegistry(string softwareName, string softwarePath, IList<string> startupParameters)
        {
            try
            {
                // Start up registry sub key.
                RegistryKey registryKeyStartup = Registry.CurrentUser.OpenSubKey(m_baseKey, true);

                // The path is quoted so spaces in it survive. Parameters are appended unquoted and
                // space-separated, e.g. path plus ["-a", "-b"] gives "\"path\" -a -b". A null
                // parameter list throws and returns false.
                string startupString = "\"" + softwarePath + "\"";
                foreach (string parameter in startupParameters)
                {
                    startupString = startupString + " " + parameter;
                }

                // An existing value with the same name is overwritten.
                registryKeyStartup.SetValue(softwareName, startupString);

                return true;
            }
            catch (Exception)
            {
            }

            return false; // could not create registry.
        }

        /// <summary>
        /// Remove software registry.
        /// </summary>
        public static bool RemoveStartupProjectRegistry(string softwareName)
        {
            try
            {
                // If software is checked in startup registry, by deleting the value the check is removed from registry.
                if (IsRegistryChecked(softwareName))
                {
                    // The key is reopened writable, because IsRegistryChecked opens it read-only.
                    RegistryKey registryKeyStartup = Registry.CurrentUser.OpenSubKey(m_baseKey, true);
                    registryKeyStartup.DeleteValue(softwareName);
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false; // could not remove registry.
        }
    }
}
