/*
 * Builds request frames as byte lists, sends them to addresses read from NumericReader, and turns
 * the transport's return code and any reply into a bool. Each public method takes the instance
 * lock and returns false at once when IsTransportReady fails. It then assembles fixed header
 * fields followed by the caller's payload, and calls transport.Send for one-way frames or
 * Execute/Query with the shared timeout when a reply is needed. CheckReturnCode gates every reply
 * read, and some methods also check the reply's length, echoed fields or status byte before
 * filling a ref output. Multi-byte values are written most significant byte first.
 */
using System.Collections.Generic;

namespace Protocol
{
    public partial class ProtocolClient
    {
        /// <summary>
        /// Frames appID, then clientID as two bytes high first, then alarmData unchanged; clientID
        /// 0x1234 becomes 0x12, 0x34. Send is given no result block or timeout, so true means only
        /// that CheckReturnCode accepted its return code.
        /// </summary>
        public bool SendPacket(byte appID, ushort clientID, byte[] alarmData)
        {
            // Every transfer method here locks this same object, so frames and replies from
            // concurrent callers do not interleave on the transport.
            lock (this)
            {
                if (!IsTransportReady())
                {
                    return false;
                }
                ByteBlock cmdTemp = new ByteBlock();

                List<byte> list = new List<byte>();
                // The target address comes from NumericReader, and each method reads a different
                // entry for it.
                int address = NumericReader.ReadInt32(3212);

                list.Add(appID);
                list.Add((byte)(clientID >> 8));
                list.Add((byte)clientID);

                foreach (byte x in alarmData)
                {
                    list.Add(x);
                }
                // Copies the list into an array element by element, which gives the same bytes as
                // list.ToArray() used in SendBytesChecked.
                byte[] temp = new byte[list.Count];
                for (int i = 0; i < list.Count; i += 1)
                {
                    temp[i] = list[i];
                }
                cmdTemp.Data = temp;
                int RetCode = transport.Send(address, cmdTemp);
                if (CheckReturnCode(RetCode))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Uses the same frame layout as SendPacket but calls Execute with the timeout and reads a
        /// reply. acknowledgeResult is written from reply byte 3 whenever the return code passes,
        /// even if the status in byte 4 then fails ValidateStatus and false is returned.
        /// </summary>
        public bool SendAndReceiveByte(byte appID, ushort clientID, byte[] alarmData, ref byte acknowledgeResult)
        {
            lock (this)
            {
                if (!IsTransportReady())
                {
                    return false;
                }
                ByteBlock cmdTemp = new ByteBlock();
                ByteBlock result = new ByteBlock();
                List<byte> list = new List<byte>();
                int address = NumericReader.ReadInt32(3248);

                list.Add(appID);
                list.Add((byte)(clientID >> 8));
                list.Add((byte)clientID);

                foreach (byte x in alarmData)
                {
                    list.Add(x);
                }
                byte[] temp = new byte[list.Count];
                for (int i = 0; i < list.Count; i += 1)
                {
                    temp[i] = list[i];
                }
                cmdTemp.Data = temp;
                // Execute fills result, and its Data is read only after CheckReturnCode succeeds.
                int RetCode = transport.Execute(address, cmdTemp, result, timeout);
                if (CheckReturnCode(RetCode))
                {
                    acknowledgeResult = result.Data[3];
                    if (ValidateStatus(result.Data[4]))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Sends a four-byte query: the min and max time values, each right-shifted by an amount
        /// from NumericReader, with byte_AM_PM and byte_Smoothness passed as given. On success
        /// alarmData is replaced with a new array the size of the whole reply.
        /// </summary>
        public bool SendAndReceiveBuffer(byte byte_MinTime, byte byte_AM_PM, byte byte_MaxTime, byte byte_Smoothness, ref byte[] alarmData)
        {
            lock (this)
            {
                if (!IsTransportReady())
                {
                    return false;
                }
                ByteBlock cmdTemp = new ByteBlock();
                ByteBlock result = new ByteBlock();
                List<byte> list = new List<byte>();
                int address = NumericReader.ReadInt32(3296);
                list.Add((byte)(byte_MinTime >> NumericReader.ReadInt32(3300)));
                list.Add(byte_AM_PM);
                list.Add((byte)(byte_MaxTime >> NumericReader.ReadInt32(3304)));
                list.Add(byte_Smoothness);
                byte[] temp = new byte[list.Count];
                for (int i = 0; i < list.Count; i += 1)
                {
                    temp[i] = list[i];
                }
                cmdTemp.Data = temp;
                int RetCode = transport.Query(address, cmdTemp, result, timeout);
                if (CheckReturnCode(RetCode))
                {
                    // alarmData is reallocated rather than filled, so the array the caller passed
                    // in is never written to.
                    alarmData = new byte[result.Data.Length];
                    byte[] src = result.Data;
                    System.Buffer.BlockCopy(src, NumericReader.ReadInt32(3320), alarmData, NumericReader.ReadInt32(3324), alarmData.Length);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Frame is a leading byte from NumericReader, then delay as four bytes high first
        /// (0x01020304 gives 01 02 03 04), then appID, a one-byte payload length and the payload.
        /// The length is cast to byte, so only its low eight bits are sent: a 300-byte payload is
        /// announced as 44.
        /// </summary>
        public bool SendUnsigned(uint delay, byte appID, byte[] alarmData)
        {
            lock (this)
            {
                if (!IsTransportReady())
                {
                    return false;
                }
                ByteBlock cmdTemp = new ByteBlock();
                List<byte> list = new List<byte>();
                int address = NumericReader.ReadInt32(3336);
                list.Add((byte)NumericReader.ReadInt32(3340));
                list.Add((byte)(delay >> 24));
                list.Add((byte)(delay >> 16));
                list.Add((byte)(delay >> 8));
                list.Add((byte)delay);
                list.Add(appID);
                list.Add((byte)alarmData.Length);

                foreach (byte x in alarmData)
                {
                    list.Add(x);
                }
                byte[] temp = new byte[list.Count];
                for (int i = 0; i < list.Count; i += 1)
                {
                    temp[i] = list[i];
                }
                cmdTemp.Data = temp;
                int RetCode = transport.Send(address, cmdTemp);
                if (CheckReturnCode(RetCode))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Requests length bytes for appID. delay is encoded as in SendUnsigned, and a two-byte
        /// length takes the place of a payload. The reply must be long enough, echo the delay in
        /// four of its bytes, and leave exactly length data bytes after a fixed header.
        /// </summary>
        public bool ReceiveChecked(uint delay, ushort length, byte appID, ref byte[] alarmData)
        {
            lock (this)
            {
                if (!IsTransportReady())
                {
                    return false;
                }
                ByteBlock cmdTemp = new ByteBlock();
                ByteBlock result = new ByteBlock();

                List<byte> list = new List<byte>();
                int address = NumericReader.ReadInt32(3384);
                list.Add((byte)NumericReader.ReadInt32(3388));
                list.Add((byte)(delay >> 24));
                list.Add((byte)(delay >> 16));
                list.Add((byte)(delay >> 8));
                list.Add((byte)delay);
                list.Add((byte)(length >> 8));
                list.Add((byte)length);
                list.Add(appID);

                byte[] temp = new byte[list.Count];
                for (int i = 0; i < list.Count; i += 1)
                {
                    temp[i] = list[i];
                }
                cmdTemp.Data = temp;
                int RetCode = transport.Query(address, cmdTemp, result, timeout);
                if (!CheckReturnCode(RetCode))
                {
                    return false;
                }
                // A too-short reply is the only failure here logged to errorLog, with
                // ErrorCode.InvalidResponseLength. The echo and length mismatches below return
                // false without logging.
                if (result.Data.Length < NumericReader.ReadInt32(3420))
                {
                    errorLog.Add(this, StringReader.ReadString(462), ErrorCode.InvalidResponseLength);
                    return false;
                }
                // Rebuilds a value from four reply bytes, each shifted by an amount from
                // NumericReader, and compares it with the delay that was sent.
                uint echoed = (uint)((result.Data[NumericReader.ReadInt32(3432)] << NumericReader.ReadInt32(3436))
                    + (result.Data[NumericReader.ReadInt32(3440)] << NumericReader.ReadInt32(3444))
                    + (result.Data[NumericReader.ReadInt32(3448)] << NumericReader.ReadInt32(3452))
                    + result.Data[NumericReader.ReadInt32(3456)]);
                if (delay != echoed)
                {
                    return false;
                }
                // alarmData is replaced before the length check, so the caller's reference changes
                // even when the method then returns false.
                alarmData = new byte[result.Data.Length - NumericReader.ReadInt32(3464)];
                if (alarmData.Length != length)
                {
                    return false;
                }
                // Copies only the data portion of the reply into the new array.
                System.Buffer.BlockCopy(result.Data, NumericReader.ReadInt32(3472), alarmData, NumericReader.ReadInt32(3476), alarmData.Length);
                return true;
            }
        }

        /// <summary>
        /// Frame is appID followed by the caller's bytes. Taking an IList lets callers pass arrays
        /// or lists without converting them first.
        /// </summary>
        public bool SendBytesChecked(byte appID, IList<byte> alarmData)
        {
            lock (this)
            {
                if (!IsTransportReady())
                {
                    return false;
                }
                ByteBlock cmdTemp = new ByteBlock();
                ByteBlock result = new ByteBlock();

                List<byte> list = new List<byte>();
                int address = NumericReader.ReadInt32(3488);
                list.Add(appID);

                foreach (byte x in alarmData)
                {
                    list.Add(x);
                }
                cmdTemp.Data = list.ToArray();
                int RetCode = transport.Execute(address, cmdTemp, result, timeout);
                if (!CheckReturnCode(RetCode))
                {
                    return false;
                }
                if (result.Data.Length < NumericReader.ReadInt32(3496))
                {
                    return false;
                }
                // Builds a 16-bit status from two reply bytes: the first is shifted left by an
                // amount from NumericReader, and the second is added to it.
                ushort status = (ushort)(result.Data[NumericReader.ReadInt32(3504)] << NumericReader.ReadInt32(3508));
                status += result.Data[NumericReader.ReadInt32(3512)];
                // NumericReader supplies both outcomes. One entry is used when the status matches
                // and another for any other status, and the method returns true when that entry is
                // non-zero.
                if (status == NumericReader.ReadInt32(3516))
                {
                    return NumericReader.ReadInt32(3520) != 0;
                }
                return NumericReader.ReadInt32(3524) != 0;
            }
        }
    }
}
