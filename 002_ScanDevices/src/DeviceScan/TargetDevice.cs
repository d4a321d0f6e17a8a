/*
 * Represents one scanned device: the connection it was reached on, description fields set by the
 * caller, and an identification record exposed as trimmed strings.
 */
using System;
using System.Linq;
using CommInterfaces;
using Serial;

namespace DeviceScan
{
    public class TargetDevice
    {
        public Connection Connection { get; private set; }

        public int DriveModelType { get; set; }
        public string DriveName { get; set; }
        public string Brand { get; set; }
        public string DriveType { get; set; }

        /// <summary>
        /// Has no public getter; outside code reads it through MCode, DeviceType and SerialNumber.
        /// </summary>
        public IdentificationStructure DriveIdentity { private get; set; }

        public string MCode { get { return GetAsString(DriveIdentity.WelvoviaCode); } }
        public ushort DeviceType { get { return DriveIdentity.DeviceType; } }
        public string SerialNumber { get { return GetAsString(DriveIdentity.SerialNumber); } }

        public TargetDevice(Connection connection)
        {
            Connection = connection;
        }

        /// <summary>
        /// Ends the string at the first null, so 'AB12\0\0' gives "AB12"; without a null the whole
        /// buffer is kept.
        /// </summary>
        public string GetAsString(char[] array)
        {
            string text = new string(array);

            if (text.Contains('\0'))
            {
                return text.Substring(0, text.IndexOf('\0'));
            }

            return text;
        }

        public void CloseConnection()
        {
            // Connection itself must be non-null here.
            if (Connection.HMIConnection != null)
            {
                Connection.HMIConnection.Close();
            }
        }
    }
}
