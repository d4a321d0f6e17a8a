using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace App
{
    public static class FrameworkVersions
    {
        private const string DotNetSetupRegistryKey = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP";


        private static List<FrameworkInstall> GetDotNetVersion()
        {
            List<FrameworkInstall> lstVersions = new List<FrameworkInstall>();

            RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey(DotNetSetupRegistryKey);
            string[] versionNames = ndpKey.GetSubKeyNames();

            foreach (string versionName in versionNames)
            {
                if (versionName.StartsWith("v1."))
                {
                    RegistryKey versionKey = ndpKey.OpenSubKey(versionName);
                    object sp = versionKey.GetValue("SP");
                    object version = versionKey.GetValue("Version");
                    lstVersions.Add(new FrameworkInstall(versionName, sp, version));
                }
            }

            return lstVersions;
        }

        private static FrameworkInstall GetHighestDotNetVersion()
        {
            List<FrameworkInstall> lstVersions = GetDotNetVersion();
            lstVersions.Sort();

            return lstVersions[0];
        }

        public static List<FrameworkInstall> InstalledFrameworks
        {
            get { return GetDotNetVersion(); }
        }

        public static FrameworkInstall LatestFramework
        {
            get { return GetHighestDotNetVersion(); }
        }


    }
}
