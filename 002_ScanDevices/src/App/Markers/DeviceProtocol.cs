/*
 * Queries devices through a DeviceSession and turns their replies into identification data.
 * TryRead passes a target address taken from PayloadReader to TryReadBlock. TryReadBlock sends one
 * frame through a FrameDecoder, marshals part of the reply into a RecordHeader and swaps the byte
 * order of its 16-bit fields. TryFindDevice queries serial number and revision directly only for
 * the protocol named by StringTable entry 1, then matches the results against a supplied device
 * list. Offsets, counts, timeouts, characters and return flags are all read through
 * PayloadReader.ReadInt32 or StringTable.ReadString rather than written as literals.
 */
using CommInterfaces;
using CommUtils;
using DeviceScan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


namespace App.Markers
{
    /// <summary>
    /// Implements protocol to detect devices
    /// </summary>
    public class DeviceResponseReader
    {
        /// <summary>
        /// Instance of Communication interface
        /// </summary>
        private DeviceSession m_comIF;


        /// <summary>
        /// The session is only stored here; every FrameDecoder this reader creates is built on it.
        /// </summary>
        public DeviceResponseReader(DeviceSession comIF)
        {
            m_comIF = comIF;
        }

        /// <summary>
        /// Send query to the default device and retrieve device identification
        /// </summary>
        /// <param name="devid">Device identification</param>
        /// <returns>true/false Success/Failure</returns>
        public bool TryRead(out RecordHeader devid)
        {
            // The address read from PayloadReader is cast to byte, so any bits above the lowest
            // eight are dropped.
            return TryReadBlock((byte)PayloadReader.ReadInt32(16), out devid);
        }

        public bool TryReadBlock(byte nTargetAddress, out RecordHeader devid)
        {
            // Any exception from sending, copying or marshalling is caught and ends in the
            // default-header return at the bottom.
            try
            {
                // A new decoder is made for each call, and its timeout is set through the
                // IFrameOptions interface before the frame is sent.
                FrameDecoder iec_util = new FrameDecoder(m_comIF);
                ((IFrameOptions)iec_util).timeout = PayloadReader.ReadInt32(20);

                List<byte> Resp;

                if (iec_util.SendFrame(nTargetAddress, out Resp))
                {
                    // A reply that is not longer than the configured count skips decoding and
                    // falls through to the default return.
                    if (Resp.Count > PayloadReader.ReadInt32(24))
                    {
                        byte[] bytes = new byte[Resp.Count - PayloadReader.ReadInt32(28)];

                        // The start index, stride and source offset all come from PayloadReader. A
                        // source index past the end of Resp throws and takes the catch path.
                        for (int i = PayloadReader.ReadInt32(32); i < bytes.Length; i += PayloadReader.ReadInt32(40))
                        {
                            bytes[i] = (byte)Resp[i + PayloadReader.ReadInt32(36)];
                        }

                        devid = new RecordHeader();
                        // The copy is limited to the smaller of the decoded length and the buffer
                        // size, so an oversized reply cannot write past the unmanaged block.
                        int bufferSize = PayloadReader.ReadInt32(44);
                        IntPtr intPtr = Marshal.AllocHGlobal(bufferSize);
                        Marshal.Copy(bytes, PayloadReader.ReadInt32(48), intPtr, Math.Min(bytes.Length, bufferSize));
                        devid = (RecordHeader)Marshal.PtrToStructure(intPtr,
                                      typeof(RecordHeader));
                        // PtrToStructure has already produced a managed struct, so devid stays
                        // valid after the block is freed.
                        Marshal.FreeHGlobal(intPtr);

                        //Convert from bigendian to little endian
                        devid.Width = (ushort)ChangeEndianBytes(devid.Width);
                        // Each field is swapped on its own. For instance, 0x3412 becomes 0x1234.
                        devid.MinorVersion = (ushort)ChangeEndianBytes(devid.MinorVersion);
                        devid.OffsetX = (ushort)ChangeEndianBytes(devid.OffsetX);
                        devid.MajorVersion = (ushort)ChangeEndianBytes(devid.MajorVersion);
                        devid.Height = (ushort)ChangeEndianBytes(devid.Height);
                        devid.Depth = (ushort)ChangeEndianBytes(devid.Depth);

                        // The success flag is a configured value, not a literal true.
                        return PayloadReader.ReadInt32(52) != 0;
                    }

                }
            }
            catch (System.Exception )
            { }

            // Every path that does not decode a reply ends here, with devid reset to a default
            // header.
            devid = new RecordHeader();
            return PayloadReader.ReadInt32(56) != 0;
        }

        /// <summary>
        /// Change Endianness
        /// </summary>
        /// <param name="u16">Value</param>
        /// <returns></returns>
        private ushort ChangeEndianBytes(ushort u16)
        {
            byte[] tmp = BitConverter.GetBytes(u16);
            Array.Reverse(tmp);
            return (BitConverter.ToUInt16(tmp, PayloadReader.ReadInt32(112)));
        }

        /// <summary>
        /// Query device on given protocol
        /// </summary>
        /// <param name="devListAvail">List of devices available</param>
        /// <param name="HostProType">Host Protocol type</param>
        /// <param name="ManufacturerCode">Manufacturer code</param>
        /// <param name="DevRev">Device Revision</param>
        /// <param name="SerialNum">Serial Number</param>
        /// <param name="DeviceType">Device Type</param>
        /// <returns>true/false Success/Failure</returns>
        public bool TryFindDevice(List<DeviceIdentification> devListAvail,
                                 string HostProType,
                                 ushort ManufacturerCode, out int DevRev,
                                 out string SerialNum, out string ModelNum, out string DevicePath, out int DeviceType)
        {
            // Defaults are set first so the out values are assigned even when the direct query is
            // skipped or fails.
            DevRev = PayloadReader.ReadInt32(60);
            SerialNum = string.Empty;

            // Other protocol names skip the device query and rely only on the list match below.
            if (HostProType.Equals(StringTable.ReadString(1)))
            {
                FrameDecoder iec_util = new FrameDecoder(m_comIF);

                List<DeviceRecord> matchID;
                List<IECDataTypes> dataType;
                List<byte[]> dataValue;
                matchID = new List<DeviceRecord>();
                dataType = new List<IECDataTypes>();
                dataValue = new List<byte[]>();
                // Two query records are built, each from three configured values. PerformQuery
                // returns parallel type and value lists, which are read at configured indexes.
                matchID.Add(new DeviceRecord(PayloadReader.ReadInt32(64), PayloadReader.ReadInt32(68), PayloadReader.ReadInt32(72)));
                matchID.Add(new DeviceRecord(PayloadReader.ReadInt32(76), PayloadReader.ReadInt32(80), PayloadReader.ReadInt32(84)));

                if (iec_util.PerformQuery(matchID,
                                            out dataType,
                                            out dataValue))
                {
                    // The serial number is the value at a configured index, cut at a delimiter by
                    // the byte overload.
                    SerialNum = TruncateAtDelimiter(dataValue[PayloadReader.ReadInt32(88)]);

                    IECTypeConverter typeConv = new IECTypeConverter();
                    string value = string.Empty;
                    typeConv.ToValueString(dataValue[PayloadReader.ReadInt32(92)],
                                      (int)dataType[PayloadReader.ReadInt32(96)],
                                      ref value);


                    // If the converted text is not an integer, TryParse sets DevRev to 0,
                    // replacing the earlier default.
                    Int32.TryParse(value, out DevRev);
                }
            }

            // The first entry that matches protocol name, manufacturer code and revision wins.
            // Later duplicates are never examined.
            foreach (DeviceIdentification dev in devListAvail)
            {
                if ((dev.comProtName.Equals(HostProType))
                    && (dev.ManufacturerCode == ManufacturerCode)
                    && (dev.ProtocolID == DevRev))
                {
                    // A serial number read from the device takes precedence. The list's value only
                    // fills an empty one.
                    if (String.IsNullOrEmpty(SerialNum))
                    {
                        SerialNum = dev.SerialNum;
                    }
                    // The model string is the device path, a separator from StringTable and the
                    // model number, concatenated.
                    ModelNum = dev.DevPath + StringTable.ReadString(8) + dev.ModelNum;
                    DevicePath = dev.DevPath;
                    DeviceType = dev.nDeviceType;
                    return PayloadReader.ReadInt32(100) != 0;
                }
            }
            // When no entry matches, every out value is reset, including any serial number already
            // read from the device.
            SerialNum = string.Empty;
            ModelNum = string.Empty;
            DevicePath = string.Empty;
            DeviceType = PayloadReader.ReadInt32(104);
            return PayloadReader.ReadInt32(108) != 0;
        }

        /// <summary>
        /// Convert char array data to string
        /// </summary>
        /// <param name="value">char array</param>
        /// <returns>string value</returns>
        public string TruncateAtDelimiter(char[] value)
        {
            // The presence test and the IndexOf search each read their character separately from
            // PayloadReader. The Substring length equals the delimiter's index, counted from the
            // configured start.
            string val = new String(value);
            if (val.Contains((char)PayloadReader.ReadInt32(116)))
                return val.Substring(PayloadReader.ReadInt32(120), val.IndexOf((char)PayloadReader.ReadInt32(124)));
            return val;
        }
        /// <summary>
        /// Convert byte array data to string
        /// </summary>
        /// <param name="value">byte array</param>
        /// <returns>string value</returns>
        public string TruncateAtDelimiter(byte[] value)
        {
            // The bytes are decoded as UTF-8 first, then cut the same way as in the char overload.
            string val = Encoding.UTF8.GetString(value);
            if (val.Contains((char)PayloadReader.ReadInt32(128)))
                return val.Substring(PayloadReader.ReadInt32(132), val.IndexOf((char)PayloadReader.ReadInt32(136)));
            return val;
        }
    }
}
