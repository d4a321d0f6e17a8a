using System;
using System.Collections.Generic;

namespace DeviceScan
{
    /// <summary>
    /// The devices the program knows (registered by the application from its resources) and the scan's settings
    /// </summary>
    public static class DeviceManager
    {
        /// <summary>
        /// Known devices: the list that DeviceList.IsDeviceAllowed checks
        /// </summary>
        public static List<DeviceIdentification> DeviceIdentifications
        {
            get { return DeviceList.SupportedDevices; }
        }

        public static ushort DeviceResponsiveTimeout { get; set; }

        public static string DeviceInactiveRemovalLimit { get; set; }
    }
}
