using System;
using System.Collections.Generic;

namespace DeviceScan
{
    /// <summary>
    /// Shared by every caller. The list starts empty, so IsDeviceAllowed returns false until
    /// entries are added to SupportedDevices.
    /// </summary>
    public static class DeviceList
    {
        static DeviceList()
        {
			SupportedDevices = new List<DeviceIdentification>();
        }

        public static List<DeviceIdentification> SupportedDevices { get; private set; }
		/// <summary>
		/// checks if device is on the list
		/// </summary>
		/// <param name="driveType">proprietary drive type. 100 if Velocity compatible</param>
		/// <param name="mCode">device mCode</param>
		/// <param name="deviceType">device type</param>
		public static bool IsDeviceAllowed(int driveType, String brand, String mCode, int deviceType) {
            foreach (DeviceIdentification device in SupportedDevices)
            {
                // All four fields must match. Brand and mCode are compared case-sensitively.
                if (device.DriveType.Equals(driveType) && device.Brand.Equals(brand) && device.MCode.Equals(mCode) && device.DeviceType.Equals(deviceType))
                    return true;
            }
            return false;
        }
    }
}
