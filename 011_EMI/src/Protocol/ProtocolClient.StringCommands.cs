/*
 * Builds protocol requests that carry text and checks the replies. Every method first calls
 * IsTransportReady. It then packs an opcode byte, any number bytes, and the text (each char cast
 * to its low byte) followed by a terminator into request.Data. That goes to transport.SendCommand
 * or SendQuery with the shared timeout field. The call succeeds only if CheckReturnCode accepts
 * the result, response byte 0 matches the expected reply code, and ValidateStatus accepts byte 1;
 * otherwise it returns false.
 */
using System.Collections.Generic;

namespace Protocol
{
    public partial class ProtocolClient
    {
        /// <summary>
        /// Sends opcode 15 with two zero-terminated strings back to back, e.g. "AB" and "C" give 0F
        /// 41 42 00 43 00. A char above 0xFF keeps only its low byte.
        /// </summary>
        public bool SendStringPair(string first, string second)
        {
            if (!IsTransportReady())
                return false;
            
            ByteBlock request = new ByteBlock();
            ByteBlock response = new ByteBlock();
            List<byte> buffer = new List<byte>();
            // The command number given to the transport matches the first payload byte, so change
            // both together.
            int command = 0xF;
            buffer.Add(15);
            foreach (char ch in first)
            {
                buffer.Add(((byte)ch));
            }
            buffer.Add(0);

            foreach (char ch in second)
            {
                buffer.Add(((byte)ch));
            }
            buffer.Add(0);

            // Copies the list into the byte array assigned to request.Data.
            byte[] payload = new byte[buffer.Count];
            for (int index = 0; index < buffer.Count; index++)
            {
                payload[index] = buffer[index];
            }
            request.Data = payload;

            int result = transport.SendCommand(command, request, response, timeout);
            if (!CheckReturnCode(result))
                return false;

            // The string-pair commands expect reply code 0x80 rather than a code derived from the
            // opcode.
            if (response.Data[0] != 0x80)
                return false;
            if (!ValidateStatus(response.Data[1]))
                return false;
            return true;
        }

        /// <summary>
        /// Same payload layout and reply check as SendStringPair, differing only in opcode 12
        /// (0x0C).
        /// </summary>
        public bool SendStringPairAlt(string first, string second)
        {
            if (!IsTransportReady())
                return false;

            ByteBlock request = new ByteBlock();
            ByteBlock response = new ByteBlock();
            List<byte> buffer = new List<byte>();
            int command = 0xC;
            buffer.Add(12);
            foreach (char ch in first)
            {
                buffer.Add(((byte)ch));
            }
            buffer.Add(0);

            foreach (char ch in second)
            {
                buffer.Add(((byte)ch));
            }
            buffer.Add(0);

            byte[] payload = new byte[buffer.Count];
            for (int index = 0; index < buffer.Count; index++)
            {
                payload[index] = buffer[index];
            }
            request.Data = payload;

            int result = transport.SendCommand(command, request, response, timeout);
            if (!CheckReturnCode(result))
                return false;

            if (response.Data[0] != 0x80)
                return false;
            if (!ValidateStatus(response.Data[1]))
                return false;
            return true;
        }

        /// <summary>
        /// The payload is opcode 0x7B, number as two bytes high first, the text, then 0x0B, sent
        /// with SendQuery. For example, 300 (0x012C) gives 7B 01 2C. Only the low 16 bits of number
        /// are sent.
        /// </summary>
        public bool QueryStringAndByte(int number, string text, ref string reply, ref byte status)
        {
            if (!IsTransportReady())
                return false;

            ByteBlock request = new ByteBlock();
            ByteBlock response = new ByteBlock();
            List<byte> buffer = new List<byte>();
            int command = 0x7B;
            buffer.Add(0x7B);
            buffer.Add(((byte)(number >> 8)));
            buffer.Add(((byte)(number)));
            foreach (char ch in text)
            {
                buffer.Add(((byte)ch));
            }
            // This command group ends text with 0x0B, not the zero used by the string-pair
            // commands.
            buffer.Add(0xB);

            byte[] payload = new byte[buffer.Count];
            for (int index = 0; index < buffer.Count; index++)
            {
                payload[index] = buffer[index];
            }
            request.Data = payload;

            int result = transport.SendQuery(command, request, response, timeout);
            if (!CheckReturnCode(result))
                return false;

            // 0xFB is opcode 0x7B with its high bit set; the same holds below for 0x78/0xF8,
            // 0x7D/0xFD and 0x7C/0xFC.
            if (response.Data[0] != 0xFB)
                return false;
            // status is written before validation, so the caller sees the returned status even
            // when ValidateStatus fails and false is returned.
            status = response.Data[1];
            if (!ValidateStatus(status))
                return false;

            // Each byte after the reply code and status becomes one char; a two-byte response
            // yields an empty string.
            reply = string.Empty;
            for (int i = 2; i < response.Data.Length; i++)
            {
                reply += (char)response.Data[i];
            }

            return true;
        }

        /// <summary>
        /// Uses the same framing as QueryStringAndByte with opcode 0x78, but sends it through
        /// SendCommand and only reports success.
        /// </summary>
        public bool SendIntAndString(int number, string text)
        {
            if (!IsTransportReady())
                return false;

            ByteBlock request = new ByteBlock();
            ByteBlock response = new ByteBlock();
            List<byte> buffer = new List<byte>();
            int command = 0x78;
            buffer.Add(0x78);
            buffer.Add(((byte)(number >> 8)));
            buffer.Add(((byte)(number)));

            foreach (char ch in text)
            {
                buffer.Add(((byte)ch));
            }
            buffer.Add(0xB);

            byte[] payload = new byte[buffer.Count];
            for (int index = 0; index < buffer.Count; index++)
            {
                payload[index] = buffer[index];
            }
            request.Data = payload;

            int result = transport.SendCommand(command, request, response, timeout);
            if (!CheckReturnCode(result))
                return false;

            if (response.Data[0] != 0xF8)
                return false;
            if (!ValidateStatus(response.Data[1]))
                return false;
            return true;
        }

        /// <summary>
        /// Sends opcode 0x7D, the text and 0x0B. Reads an unsigned 16-bit value high byte first
        /// from bytes 2 and 3, so 01 2C gives 300.
        /// </summary>
        public bool QueryInt(string text, ref int value)
        {
            if (!IsTransportReady())
                return false;

            ByteBlock request = new ByteBlock();
            ByteBlock response = new ByteBlock();
            List<byte> buffer = new List<byte>();
            int command = 0x7D;
            buffer.Add(0x7D);

            foreach (char ch in text)
            {
                buffer.Add(((byte)ch));
            }
            buffer.Add(0xB);

            byte[] payload = new byte[buffer.Count];
            for (int index = 0; index < buffer.Count; index++)
            {
                payload[index] = buffer[index];
            }
            request.Data = payload;

            int result = transport.SendQuery(command, request, response, timeout);
            if (!CheckReturnCode(result))
                return false;

            if (response.Data[0] != 0xFD)
                return false;
            if (!ValidateStatus(response.Data[1]))
                return false;
            // value is only assigned after every check passes, so on false it keeps the caller's
            // value.
            value = (response.Data[2] << 8) + response.Data[3];

            return true;
        }

        /// <summary>
        /// index goes out as a single byte, keeping only its low 8 bits, e.g. 260 becomes 4.
        /// </summary>
        public bool QueryBytes(int index, string text, ref byte[] data)
        {
            if (!IsTransportReady())
                return false;

            ByteBlock request = new ByteBlock();
            ByteBlock response = new ByteBlock();
            List<byte> buffer = new List<byte>();
            int command = 0x7C;
            buffer.Add(0x7C);
            buffer.Add(((byte)index));

            foreach (char ch in text)
            {
                buffer.Add(((byte)ch));
            }
            buffer.Add(0xB);

            byte[] payload = new byte[buffer.Count];
            for (int position = 0; position < buffer.Count; position++)
            {
                payload[position] = buffer[position];
            }
            request.Data = payload;

            int result = transport.SendCommand(command, request, response, timeout);
            if (!CheckReturnCode(result))
                return false;

            if (response.Data[0] != 0xFC)
                return false;
            if (!ValidateStatus(response.Data[1]))
                return false;
            // data gets a new array with every byte after the reply code and status; a two-byte
            // response gives an empty array.
            int size = response.Data.Length - 2;
            data = new byte[size];
            for (int offset = 0; offset < size; offset++)
            {
                data[offset] = response.Data[2 + offset];
            }
            return true;
        }
    }
}
