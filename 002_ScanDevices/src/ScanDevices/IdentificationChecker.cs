/*
 * Reads a device's identification block over an HMI link and matches it against a list of known
 * devices. GetIdentificationStructure requests raw device data and drops a two-byte prefix. It
 * then marshals up to 130 bytes into an IdentificationStructure and byte-swaps the 16-bit fields.
 * GetDriveInfo looks up the decoded mCode and device type in a supplied list and, for drive type
 * 100, asks the device itself for its name. Both methods report success through their bool result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HMI;
using EMI;
using CommUtils;
using CommInterfaces;

namespace DeviceScan
{
    public class IdentificationChecker
    {
        private HMIMain m_HMIConnection;

        public IdentificationChecker(HMIMain hmi)
        {
            m_HMIConnection = hmi;
        }

        public bool CheckIdentification(out IdentificationStructure Identification)
        {
            // Always queries device number 2.
            return GetIdentificationStructure(2, out Identification);
        }

        public bool GetIdentificationStructure(byte device, out IdentificationStructure Identification)
        {
            try
            {
                ExternalMessageInterface2 msgInt = new ExternalMessageInterface2(m_HMIConnection);
                // The half-second timeout limits how long one silent link can hold up the scanner
                // loop that calls this.
                msgInt.TimeoutInMs = 500;
                List<byte> deviceData = new List<byte>();
                // Requires more than two bytes so that something remains after the two-byte prefix
                // is skipped; for a 5-byte reply, arr holds bytes 2 to 4.
                if (msgInt.GetDeviceData(device, out deviceData) && deviceData.Count > 2)
                {
                    byte[] arr = new byte[deviceData.Count - 2];
                    for (int i = 0; i < arr.Length; i++)
                        arr[i] = deviceData[i + 2];
                    Identification = new IdentificationStructure();
                    IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(130);
                    // The copy is capped at the 130-byte buffer size, so any reply bytes beyond
                    // 130 are ignored.
                    System.Runtime.InteropServices.Marshal.Copy(arr, 0, ptr, Math.Min(arr.Length, 130));
                    Identification = (IdentificationStructure)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(IdentificationStructure));
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                    // Each 16-bit field is byte-swapped after marshaling, for example 0x0102
                    // becomes 0x0201.
                    Identification.CC_id = SwapEndianity(Identification.CC_id);
                    Identification.DeviceType = SwapEndianity(Identification.DeviceType);
                    Identification.ExtraDataRev = SwapEndianity(Identification.ExtraDataRev);
                    Identification.PropertiesType = SwapEndianity(Identification.PropertiesType);
                    Identification.VB_id = SwapEndianity(Identification.VB_id);
                    Identification.VS_id = SwapEndianity(Identification.VS_id);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            // Reached on a failed or too-short reply and on any exception; the caller then gets an
            // empty structure and false.
            Identification = new IdentificationStructure();
            return false;
        }

        public bool GetDriveInfo(List<DeviceIdentification> deviceList, String mCode, ushort deviceType, out String name, out String type, out String brand, out int driveType)
        {
            foreach (DeviceIdentification device in deviceList)
            {
                // The first entry matching both mCode and device type wins, so later duplicates in
                // the list are never reached.
                if (device.MCode == mCode && device.DeviceType == deviceType)
                {
                    // Falls back to the numeric description when Description is null.
                    name = device.Description ?? device.DescriptionNumber.ToString();
                    type = device.Brand + " " + device.DriveTypeName;
                    brand = device.Brand;
					driveType = device.DriveType;

					// For drive type 100 the name is read from the device. If that read fails, the
					// name taken from the list is kept.
					if (driveType == 100) {
						//get drive name
						ExternalMessageInterface2 msgInt = new ExternalMessageInterface2((ICommunication)m_HMIConnection);
						List<clsMtr> mtr = new List<clsMtr>();
						List<IECDataTypes> types = new List<IECDataTypes>();
						List<byte[]> values = new List<byte[]>();
						// Requests a single variable; only the first returned value is used,
						// decoded as a UTF-8 string cut at its first null.
						mtr.Add(new clsMtr(301, 80, 7));
						if (msgInt.GetVariables((IList<clsMtr>)mtr, out types, out values))
						{
							name = GetAsString(values[0]);
						}
					}
                    return true;
                }
            }
            name = string.Empty;
            type = string.Empty;
            brand = string.Empty;
            driveType = 0;
            return false;
        }

        /// <summary>
        /// Reverses the two bytes whatever the host byte order is, because it simply flips the
        /// array that BitConverter produced.
        /// </summary>
        private ushort SwapEndianity(ushort value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            return BitConverter.ToUInt16(bytes, 0);
        }

        public string GetAsString(char[] array)
        {
            string str = new string(array);
            // Cuts at the first null character: "AB\0\0" yields "AB", and a string with no null is
            // returned whole.
            if (str.Contains('\0')) return str.Substring(0, str.IndexOf('\0'));
            return str;
        }

        public string GetAsString(byte[] array)
        {
            string str = Encoding.UTF8.GetString(array);
            if (str.Contains('\0')) return str.Substring(0, str.IndexOf('\0'));
            return str;
        }
    }
}
