using System;
using System.Collections.Generic;
using System.Linq;

namespace Protocol
{
    public partial class ProtocolClient
    {

        #region Code

        /// <summary>
        /// This method asks for status info
        /// </summary>
        public bool ReadStatusWord(out UInt16 status)
        {
            // The lock is held for the whole exchange, so two threads cannot mix their requests
            // and replies on the shared transport.
            lock (this)
            {
                ByteBlock c;
                ByteBlock d;
                List<byte> e;
                int f;
                UInt16 h;

                // The out value is zeroed first, so every early return leaves status defined as 0.
                status = (UInt16)0;

                // Check the transport is ready

                if (!IsTransportReady())
                {
                    return false;
                }

                // Setup request

                c = new ByteBlock();
                d = new ByteBlock();

                e = new List<byte>();
                // The control byte is the only request byte; this command takes no parameter.
                e.Add((byte)NumericReader.ReadInt32(3540));        // control

                c.Data = e.ToArray();

                // Send Request
                f = transport.SendRequest(NumericReader.ReadInt32(3536), c, d, timeout);

                if (!CheckReturnCode(f))
                {
                    return false;
                }
                else if (d.Data.Length < 5)
                {
                    return false;
                }

                // Bytes 1-2 form a big-endian result code and bytes 3-4 the big-endian status;
                // byte 0 is not read. Example: a reply of xx 00 00 12 34 gives code 0 and status
                // 0x1234.
                h = (UInt16)(d.Data[1] << 8);
                h += (UInt16)d.Data[2];

                status = (UInt16)((UInt16)d.Data[3] << 8);
                status = (UInt16)((UInt16)status + (UInt16)d.Data[4]);

                // Status is already filled in at this point, so a non-zero result code returns
                // false while status still holds the reply's value.
                if (h == 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// This method sends function without data payload
        /// It does not check if payload is returned
        /// </summary>
        public bool SendCommand(byte command, out List<byte> data)
        {
            lock (this)
            {
                ByteBlock c;
                ByteBlock d;
                int e;

                data = null;

                // Check the transport is ready

                if (!IsTransportReady())
                {
                    return false;
                }

                // Setup request

                c = new ByteBlock();
                d = new ByteBlock();

                List<byte> f = new List<byte>();
                f.Add(command);
                // The request goes in through DataList, while the byte-pair and triple commands
                // set Data from an array.
                c.DataList = f;

                // Send Request
                e = transport.SendRequest(NumericReader.ReadInt32(3596), c, d, timeout);

                if (!CheckReturnCode(e))
                {
                    return false;
                }

                // The whole reply is handed back unchanged and its length is not checked, so an
                // empty reply gives an empty list.
                data = d.Data.ToList();

                return true;
            }
        }

        /// <summary>
        /// This method sends function without data payload
        /// </summary>
        public bool SendExtendedCommand(byte command, out List<byte> data)
        {
            lock (this)
            {
                ByteBlock c;
                ByteBlock d;
                int e;

                data = null;

                // Check the transport is ready

                if (!IsTransportReady())
                {
                    return false;
                }

                // Setup request

                c = new ByteBlock();
                d = new ByteBlock();

                List<byte> f = new List<byte>();
                f.Add(command);
                c.DataList = f;

                // Send Request
                e = transport.SendRequest(NumericReader.ReadInt32(3612), c, d, timeout);

                if (!CheckReturnCode(e))
                {
                    return false;
                }

                // The whole reply is returned unchanged, as in SendCommand; only the request id
                // passed to SendRequest differs.
                data = d.Data.ToList();

                return true;
            }
        }

        /// <summary>
        /// This function sends command and return values in two bytes
        /// </summary>
        public bool ReadBytePair(byte command, out byte status, out byte value)
        {
            lock (this)
            {
                ByteBlock c;
                ByteBlock d;
                List<byte> e;
                int f;

                status = (byte)0;
                value = (byte)0;

                // Check the transport is ready

                if (!IsTransportReady())
                {
                    return false;
                }

                // Setup request

                c = new ByteBlock();
                d = new ByteBlock();

                e = new List<byte>();
                e.Add((byte)NumericReader.ReadInt32(3636));        // control
                e.Add(command);                 // cmd

                c.Data = e.ToArray();

                // Send Request
                f = transport.SendControlRequest(NumericReader.ReadInt32(3640), c, d, timeout);

                if (!CheckReturnCode(f))
                {
                    return false;
                }

                // Status is assigned before it is validated, so a caller sees the reply's status
                // and value even when the method returns false.
                status = d.Data[0];
                value = d.Data[1];

                if (!ValidateStatus(status))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Sends a control byte and the command, then returns only the reply's first byte as
        /// status. Returns false if the transport is not ready, the return code fails, or
        /// ValidateStatus rejects the status.
        /// </summary>
        public bool WriteAndReadByte(out byte status, byte command)
        {
            lock (this)
            {
                ByteBlock c;
                ByteBlock d;
                List<byte> e;
                int f;

                status = (byte)0; 

                // Check the transport is ready

                if (!IsTransportReady())
                {
                    return false;
                }

                // Setup request

                c = new ByteBlock();
                d = new ByteBlock();

                e = new List<byte>();
                e.Add((byte)NumericReader.ReadInt32(3672));        // control
                e.Add(command);                                // cmd

                c.Data = e.ToArray();

                // Send Request
                f = transport.SendControlRequest(NumericReader.ReadInt32(3676), c, d, timeout);

                if (!CheckReturnCode(f))
                {
                    return false;
                }

                // Byte 0 is the status and any further reply bytes are ignored.
                status = d.Data[0];

                if (!ValidateStatus(status))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// This method asks for two status bytes
        /// </summary>
        public bool ReadStatusBytes(out byte first, out byte second)
        {
            lock (this)
            {
                ByteBlock c;
                ByteBlock d;
                List<byte> e;
                int f;

                first = (byte)0;
                second = (byte)0;

                // Check the transport is ready

                if (!IsTransportReady())
                {
                    return false;
                }

                // Setup request

                c = new ByteBlock();
                d = new ByteBlock();

                e = new List<byte>();
                e.Add((byte)NumericReader.ReadInt32(3708));        // control

                c.Data = e.ToArray();

                // Send Request
                f = transport.SendControlRequest(NumericReader.ReadInt32(3712), c, d, timeout);

                if (!CheckReturnCode(f))
                {
                    return false;
                }

                // Unlike the other control commands, these two bytes are passed back unchanged and
                // ValidateStatus is not called.
                first = d.Data[0];
                second = d.Data[1];

                return true;
            }
        }

        /// <summary>
        /// This method sends function with data payload (three bytes)
        /// It does not check if payload is returned
        /// </summary>
        public bool ExchangeWithPayload(byte command, byte param1, byte param2, out byte status, out byte[] payload)
        {
            lock (this)
            {
                ByteBlock c;
                ByteBlock d;
                List<byte> e;
                int f;

                status = (byte)0;
                payload = null;

                // Check the transport is ready

                if (!IsTransportReady())
                {
                    return false;
                }

                // Setup request

                c = new ByteBlock();
                d = new ByteBlock();

                e = new List<byte>();
                e.Add((byte)NumericReader.ReadInt32(3740));  // control
                e.Add(command);                 // cmd
                e.Add(param1);
                e.Add(param2);

                c.Data = e.ToArray();

                // Send Request
                f = transport.SendControlRequest(NumericReader.ReadInt32(3744), c, d, timeout);

                if (!CheckReturnCode(f))
                {
                    return false;
                }

                // Status is set before validation, so it is visible to the caller even when the
                // method returns false; payload stays null in that case.
                status = d.Data[0];

                if (!ValidateStatus(status))
                {
                    return false;
                }

                // The payload is every reply byte after the status byte. Example: a 4-byte reply
                // gives a 3-byte payload, and a 1-byte reply gives an empty array.
                payload = new byte[d.Data.Length - 1];
                System.Array.Copy(d.Data, 1, payload, 0, payload.Length);

                return true;
            }
        }

        /// <summary>
        /// Sends the same four-byte request layout as ExchangeWithPayload, but returns only the
        /// validated status byte and drops any payload.
        /// </summary>
        public bool ExchangeTriple(byte command, byte param1, byte param2, out byte status)
        {
            lock (this)
            {
                ByteBlock c;
                ByteBlock d;
                List<byte> e;
                int f;

                status = (byte)0;

                // Check the transport is ready

                if (!IsTransportReady())
                {
                    return false;
                }

                // Setup request

                c = new ByteBlock();
                d = new ByteBlock();

                e = new List<byte>();
                e.Add((byte)NumericReader.ReadInt32(3784));  // control
                e.Add(command);                 // cmd
                e.Add(param1);
                e.Add(param2);

                c.Data = e.ToArray();

                // Send Request
                f = transport.SendControlRequest(NumericReader.ReadInt32(3788), c, d, timeout);

                if (!CheckReturnCode(f))
                {
                    return false;
                }

                status = d.Data[0];

                if (!ValidateStatus(status))
                {
                    return false;
                }

                return true;
            }
        }

        #endregion

    }
}
