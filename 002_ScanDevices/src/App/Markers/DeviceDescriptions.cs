using System;
using System.Collections.Generic;
using DeviceScan;

namespace App.Markers
{
  public static class DeviceCatalog
  {
    private static List<DeviceIdentification> m_supportedDevices = null;

    public static List<DeviceIdentification> SupportedDevices
    {
      get { return m_supportedDevices; }
      private set { m_supportedDevices = value; }
    }

    static DeviceCatalog()
    {
      AssemblyResolver.Initialize();
    }

    public static bool HasMatchingDevice(int driveType, string driveTypeName, string mCode, int deviceType)
    {
      foreach (DeviceIdentification curDevice in SupportedDevices)
      {
        if (driveType == curDevice.DriveType)
        {
          if (curDevice.DriveTypeName.Equals(driveTypeName))
          {
            if (curDevice.MCode.Equals(mCode))
            {
              if (deviceType == curDevice.DeviceType)
              {
                return true;
              }
            }
          }
        }
      }
      return false;
    }

    public static string FindDescription(string mCode,
      int deviceType, string languageFileID)
    {
      DeviceIdentification device = null;

      foreach (DeviceIdentification curDevice in SupportedDevices)
      {
        if (String.Equals(curDevice.MCode, mCode))
        {
          if (curDevice.DeviceType == deviceType)
          {
            if (curDevice.LanguageFileID != null)
            {
              if (curDevice.LanguageFileID.Equals(languageFileID))
              {
                device = curDevice;
                break;
              }
            }
            else if (curDevice.LanguageFileID == null)
            {
              device = curDevice;
            }
          }
        }
      }

      return (device != null && device.Description != null) ? device.Description : "";
    }
  }
}
