/*
 * Turns raw bytes from a bootloader link into typed frames and fills command parameters from their
 * payloads. DetectReceivedType scans a shared byte list for known marker sequences and cuts out
 * what it matched, while ParseBootFrame consumes one tag/command/length/payload/checksum frame
 * from the front of such a list. ParseExtendedBootFrame and ParseShortBootFrame decode standalone
 * byte arrays into frame objects and compare checksums. FillCommandFrame takes a decoded
 * SerializedFrame, fetches the matching command frame from the injected source and writes each
 * parameter's value from the payload. Results are integer status codes read from ConstantSource.
 */
using CommUtils;
using Mboot;
using System;
using System.Collections.Generic;

namespace App.Bootloader
{
    public class BootLoaderProtocol
    {
        /// <summary>
        /// Supplies command frame definitions by id; FillCommandFrame writes into the parameter
        /// objects it returns.
        /// </summary>
        private IFrameSource frameSource;
        /// <summary>
        /// Defaults to false, so ParseShortBootFrame skips its checksum comparison until
        /// ChecksumValidation is set.
        /// </summary>
        private bool checksumValidation;
        /// <summary>
        /// Converts extracted byte arrays into strings according to each parameter's type code.
        /// </summary>
        private IECTypeConverter converter = new IECTypeConverter();

        public BootLoaderProtocol(IFrameSource frameSource)
        {
            this.frameSource = frameSource;
        }

        /// <summary>
        /// Each parameter's position and length select a slice of record.Payload, and the decoded
        /// value is stored in that parameter's defaultValue. The objects are changed in place, so
        /// the caller sees the values through s.
        /// </summary>
        public int FillCommandFrame(SerializedFrame record, ref ScriptCommandFrame s)
        {
            // Any exception from the lookup, such as an unknown id, becomes a status code, and s
            // is left as it was.
            try
            {
                s = frameSource.GetCommandFrame(record.Id);
            }
            catch(Exception ex)
            {
                return ConstantSource.GetInt32(1484);
            }

            ushort idx;
            foreach (CommandParameter cp in s.parameters)
            {
                idx = Convert.ToUInt16(cp.arraypos);
                // Stops at the first parameter that would read past the payload, so later
                // parameters keep their earlier values. The one type that reads a single byte is
                // exempt.
                if ((int)cp.type != ConstantSource.GetInt32(1492) && idx + cp.lenght > record.Payload.Length)
                    break;
                if ((int)cp.type == ConstantSource.GetInt32(1496))
                {
                    // Derives a one-byte mask from arraypos and tests it against the byte at idx,
                    // so the value becomes one of two constants.
                    byte b = (byte)(cp.arraypos * ConstantSource.GetDouble(1500) % ConstantSource.GetDouble(1508));
                    b = (byte)(ConstantSource.GetInt32(1516) << (b & ConstantSource.GetInt32(1520)));

                    if ((record.Payload[idx] & b) != 0)
                        cp.defaultValue = ConstantSource.GetInt32(1524);
                    else
                        cp.defaultValue = ConstantSource.GetInt32(1528);
                    
                }
                else if (cp.type == 0)
                {
                    // A zero length means the raw parameter takes everything from idx to the end
                    // of the payload. For example, with a 10-byte payload and idx 6, it takes 4
                    // bytes.
                    if (cp.lenght == 0)
                    {
                        byte[] tmp = new byte[record.Payload.Length - idx];
                        for (int i = ConstantSource.GetInt32(1532); i < tmp.Length; i += ConstantSource.GetInt32(1540))
                            tmp[i] = record.Payload[idx++];
                        cp.defaultValue = tmp;
                    }
                    else
                    {
                        byte[] tmp = new byte[cp.lenght];
                        for (int i = ConstantSource.GetInt32(1544); i < tmp.Length; i += ConstantSource.GetInt32(1552))
                            tmp[i] = record.Payload[idx++];
                        cp.defaultValue = tmp;
                    }
                }
                else if ((int)cp.type == ConstantSource.GetInt32(1556))
                {
                    // Measures the text from idx up to the first zero byte or the end of the
                    // payload. The zero byte itself is not copied.
                    string str=string.Empty;
                    int count = ConstantSource.GetInt32(1560);
                    int pos = idx;
                    while (pos < record.Payload.Length)
                    {
                        if (record.Payload[pos] == 0)
                            break;
                        count += ConstantSource.GetInt32(1564);
                        pos += ConstantSource.GetInt32(1568);
                    }

                    byte[] tmp = new byte[count];
                    for (int i = ConstantSource.GetInt32(1572); i < count; i += ConstantSource.GetInt32(1580))
                        tmp[i] = record.Payload[idx++];

                    // The type code is passed on, so the converter decides how the bytes become
                    // text.
                    converter.ConvertReceivedPackageToGettingParameter(tmp, (int)cp.type, ref str);
                    cp.defaultValue = str;
                }
                else
                {
                    byte[] tmp = new byte[cp.lenght];
                    string str = string.Empty;
                    // Walks tmp from its last index downward while reading the payload forward, so
                    // the bytes reach the converter in reversed order.
                    for (int i = cp.lenght - ConstantSource.GetInt32(1584); i >= ConstantSource.GetInt32(1596); i -= ConstantSource.GetInt32(1592))
                        tmp[i] = record.Payload[idx++];
                    converter.ConvertReceivedPackageToGettingParameter(tmp, (int)cp.type, ref str);
                    cp.defaultValue = str;
                }

            }

            return ConstantSource.GetInt32(1600);
        }

    /// <summary>
    /// The methods create these by casting looked-up integers, so the declaration order fixes each
    /// member's value, from 0 to 4.
    /// </summary>
    public enum receivedType
        {
            BootLoaderStartUpFrame,
            EnteredBootLoaderConfirmationFrame,
            HMIMNull,
            HMINXNull,
            NoFrame
        }

        /// <summary>
        /// Classifies what is buffered in rData and removes the matched bytes, so repeated calls
        /// move through the stream. rData must not be empty on entry, because it is indexed before
        /// any count check.
        /// </summary>
        public receivedType DetectReceivedType(List<byte> rData)
        {
            // Locks the list itself, so code that appends to it should lock the same object.
            lock (rData)
            {
                // Throws away leading bytes until the expected start byte is in place. If this
                // empties the buffer, the method returns without scanning.
                while (rData[ConstantSource.GetInt32(1040)] != ConstantSource.GetInt32(1044))
                {
                    rData.Remove(rData[ConstantSource.GetInt32(1032)]);
                    if (rData.Count == 0)
                        return (receivedType)ConstantSource.GetInt32(1036);
                }

                // commandId holds the byte before i, so each check looks at a two-byte pair.
                byte commandId = (byte)ConstantSource.GetInt32(1048);

                int packageLength = rData.Count;
                receivedType rt = (receivedType)ConstantSource.GetInt32(1052);
                for (int i = ConstantSource.GetInt32(1056); i < packageLength; i += ConstantSource.GetInt32(1096))
                {
                    if (commandId == ConstantSource.GetInt32(1060))
                    {
                        if (rData[i] == ConstantSource.GetInt32(1064))
                        {
                            rt = (receivedType)ConstantSource.GetInt32(1068);
                            // The matched pair is removed, and the result is returned only after
                            // the loop, which allows the second scan to be skipped.
                            rData.RemoveRange(i - ConstantSource.GetInt32(1072), ConstantSource.GetInt32(1076));
                            break;
                        }
                        if (rData[i] == ConstantSource.GetInt32(1080))
                        {
                            rData.RemoveRange(i - ConstantSource.GetInt32(1084), ConstantSource.GetInt32(1088));
                            rData.TrimExcess();
                            return (receivedType)ConstantSource.GetInt32(1092);
                        }
                    }
                    commandId = rData[i];
                }

                // The second scan runs only when the first found no confirmation pair.
                if ((int)rt != ConstantSource.GetInt32(1100))
                    return rt;

                // Each i is treated as the end of a fixed-length window. All the byte tests before
                // the removal must pass for i to match.
                for (int i = ConstantSource.GetInt32(1104); i <= packageLength; i += ConstantSource.GetInt32(1208))
                {
                    if (rData[i - ConstantSource.GetInt32(1108)] != ConstantSource.GetInt32(1112))
                        continue;
                    if (rData[i - ConstantSource.GetInt32(1116)] != ConstantSource.GetInt32(1120))
                        continue;
                    if ((rData[i - ConstantSource.GetInt32(1124)] & ConstantSource.GetInt32(1128)) == 0)
                        continue;
                    if (rData[i - ConstantSource.GetInt32(1132)] != 0)
                        continue;
                    if (rData[i - ConstantSource.GetInt32(1136)] != 0 && rData[i - ConstantSource.GetInt32(1140)] != ConstantSource.GetInt32(1144))
                        continue;
                    if (rData[i - ConstantSource.GetInt32(1148)] != ConstantSource.GetInt32(1152) && rData[i - ConstantSource.GetInt32(1156)] != ConstantSource.GetInt32(1160))
                        continue;

                    // The last branch also requires enough bytes after the window, so an
                    // incomplete trailing frame is not consumed.
                    if (rData[i - ConstantSource.GetInt32(1164)] == ConstantSource.GetInt32(1168))
                    {
                        rData.RemoveRange(i - ConstantSource.GetInt32(1172), ConstantSource.GetInt32(1176));
                        return (receivedType)ConstantSource.GetInt32(1180);
                    }
                    if (rData[i - ConstantSource.GetInt32(1184)] == ConstantSource.GetInt32(1188) && packageLength - i > ConstantSource.GetInt32(1192))
                    {
                        rData.RemoveRange(i - ConstantSource.GetInt32(1196), ConstantSource.GetInt32(1200));
                        return (receivedType)ConstantSource.GetInt32(1204);
                    }
                }
                return (receivedType)ConstantSource.GetInt32(1212);
            }

        }

        /// <summary>
        /// Consumes one frame from the front of rData. The packet is built and the bytes are
        /// removed before the checksum comparison, so a frame with a bad checksum is still dropped
        /// from the buffer and returned through packet.
        /// </summary>
        public int ParseBootFrame(List<byte> rData, ref Packet packet)
        {
            // Skips bytes until either of the two start conditions holds.
            while (rData[ConstantSource.GetInt32(1224)] != ConstantSource.GetInt32(1228) && rData[ConstantSource.GetInt32(1232)] != ConstantSource.GetInt32(1236))
            {
                rData.Remove(rData[ConstantSource.GetInt32(1216)]);
                if (rData.Count == 0)
                    return ConstantSource.GetInt32(1220);
            }
            // Returns without consuming anything when too few bytes are buffered to read the
            // header, so the caller can wait for more data.
            if (rData.Count < ConstantSource.GetInt32(1240))
                return ConstantSource.GetInt32(1244);

            int offset = ConstantSource.GetInt32(1248);
            byte tag = rData[offset++];
            byte cmd = rData[offset++];
            ushort lenght = (ushort)(rData[offset++] << ConstantSource.GetInt32(1264));
            lenght += rData[offset++];
            // The declared payload length plus the header and checksum bytes must all be buffered
            // before anything is read.
            if (rData.Count < lenght + ConstantSource.GetInt32(1272))
                return ConstantSource.GetInt32(1276);

            byte[] payload = new byte[lenght];
            for (int i = ConstantSource.GetInt32(1280); i < lenght; i += ConstantSource.GetInt32(1288))
                payload[i] = rData[offset++];
            byte checksum = rData[offset];
            packet = new Packet(tag, cmd, payload);
            // Removes as many bytes from the front as the frame occupied.
            for (int i = ConstantSource.GetInt32(1292); i < lenght + ConstantSource.GetInt32(1304); i += ConstantSource.GetInt32(1300))
                rData.Remove(rData[ConstantSource.GetInt32(1296)]);

            if (checksum != packet.Checksum)
                return ConstantSource.GetInt32(1308);
            return ConstantSource.GetInt32(1312);
        }

        public byte GetFirstByte(byte[] data)
        {
            return data[ConstantSource.GetInt32(1316)];
        }

        /// <summary>
        /// Reads a command byte, a four-byte address built from shifted bytes, a two-byte length,
        /// the payload and a two-byte checksum. frame is assigned before the checksum comparison,
        /// so it is set even when the status reports a mismatch.
        /// </summary>
        public int ParseExtendedBootFrame(byte[] rData, ref ExtendedBootFrame frame)
        {
            // Both length checks return the same code, so a short header and a truncated payload
            // look the same to callers.
            if (rData.Length < ConstantSource.GetInt32(1320))
                return ConstantSource.GetInt32(1324);

            uint offset = (uint)ConstantSource.GetInt32(1328);
            offset++;
            byte cmd = rData[offset++];
            uint address = (uint)rData[offset++] << ConstantSource.GetInt32(1344);
            address += (uint)rData[offset++] << ConstantSource.GetInt32(1352);
            address += (uint)rData[offset++] << ConstantSource.GetInt32(1360);
            address += rData[offset++];
            ushort lenght = (ushort)(rData[offset++] << ConstantSource.GetInt32(1372));
            lenght += rData[offset++];
            // The 2 counts the checksum bytes. For example, if the header ends at offset 8 and the
            // length is 4, the payload takes 8 to 11, the checksum takes 12 and 13, and the array
            // needs at least 14 bytes.
            if (offset + lenght + 2 > rData.Length)
                return ConstantSource.GetInt32(1324);

            byte[] payload = new byte[lenght];
            for (int i = ConstantSource.GetInt32(1380); i < lenght; i += ConstantSource.GetInt32(1388))
                payload[i] = rData[offset++];
            ushort checksum = (ushort)(rData[offset++] << ConstantSource.GetInt32(1396));
            checksum += rData[offset];

            frame = new ExtendedBootFrame(cmd, address, payload, ConstantSource.GetInt32(1400) != 0);
            if (checksum != frame.Checksum)
                return ConstantSource.GetInt32(1404);
            return ConstantSource.GetInt32(1408);
        }

        /// <summary>
        /// Like ParseExtendedBootFrame, but with a two-byte id instead of command and address, and
        /// a one-byte length, so a payload holds at most 255 bytes.
        /// </summary>
        public int ParseShortBootFrame(byte[] rData, ref SerializedFrame frame)
        {
            if (rData.Length < ConstantSource.GetInt32(1412))
                return ConstantSource.GetInt32(1416);

            uint offset = (uint)ConstantSource.GetInt32(1420);
            offset++;
            ushort id = (ushort)(rData[offset++] << ConstantSource.GetInt32(1432));
            id += rData[offset++];
            byte lenght = rData[offset++];
            // Checks that the payload and the trailing bytes after it fit in the array before any
            // payload byte is read.
            if (lenght > rData.Length - offset - ConstantSource.GetInt32(1444))
                return ConstantSource.GetInt32(1448);

            byte[] payload = new byte[lenght];
            for (int i = ConstantSource.GetInt32(1452); i < lenght; i += ConstantSource.GetInt32(1460))
                payload[i] = rData[offset++];
            ushort checksum = (ushort)(rData[offset++] << ConstantSource.GetInt32(1468));
            checksum += rData[offset];

            frame = new SerializedFrame(id, payload, ConstantSource.GetInt32(1472) != 0);
            // Serialize is called before the checksum comparison below.
            frame.Serialize();
            // When validation is off, a mismatched checksum still returns the success code.
            if (checksumValidation)
            {
                if (checksum != frame.Checksum)
                    return ConstantSource.GetInt32(1476);
            }
            return ConstantSource.GetInt32(1480);
        }

        /// <summary>
        /// Controls only ParseShortBootFrame. The other parsers always compare checksums.
        /// </summary>
        public bool ChecksumValidation
        {
            get
            {
                return checksumValidation;
            }
            set
            {
                checksumValidation = value;
            }
        }
    }
}
