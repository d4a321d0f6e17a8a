/*
 * Converts integers to and from byte lists in little-endian or big-endian order, and reads
 * NUL-terminated UTF-8 strings, with every call reporting success as a bool and never throwing on
 * short input. The static methods do the byte work for each width and order. The instance
 * "HostEndian" methods route to them using one shared flag, so callers set the order once and then
 * read or write without repeating it. readFromArrayAsString sits on top of the host-endian readers
 * and turns a numeric type code into a formatted string. Readers set their out value to 0 or ""
 * before the bounds check, so a failed read yields that default.
 */
using System;
using System.Collections.Generic;

namespace EMI
{
    public class clsMemoryAccessor
    {
        /// <summary>
        /// The single piece of instance state, read by every host-endian method; true selects
        /// little-endian and false selects big-endian.
        /// </summary>
        bool m_HostIsLitttleEndian;

        public clsMemoryAccessor()
        { m_HostIsLitttleEndian = true; }

        /// <summary>
        /// Both properties act on the same field, so setting IsBigEndian = true is the same as
        /// setting IsLittleEndian = false, and the other property reflects it at once.
        /// </summary>
        public bool IsLittleEndian { get { return m_HostIsLitttleEndian; } set { m_HostIsLitttleEndian = value; } }
        public bool IsBigEndian { get { return !m_HostIsLitttleEndian; } set { m_HostIsLitttleEndian = !value; } }

        /// <summary>
        /// Each host-endian method only picks the little- or big-endian static by the current flag
        /// and passes its result and out value through unchanged.
        /// </summary>
        public bool readSint8FromHostEndianArray(IList<byte> src, int offset, out int value)
        { return m_HostIsLitttleEndian ? readSint8FromLittleEndianArray(src, offset, out value) : readSint8FromBigEndianArray(src, offset, out value); }

        public bool readSint16FromHostEndianArray(IList<byte> src, int offset, out int value)
        { return m_HostIsLitttleEndian ? readSint16FromLittleEndianArray(src, offset, out value) : readSint16FromBigEndianArray(src, offset, out value); }

        public bool readSint32FromHostEndianArray(IList<byte> src, int offset, out int value)
        { return m_HostIsLitttleEndian ? readSint32FromLittleEndianArray(src, offset, out value) : readSint32FromBigEndianArray(src, offset, out value); }

        public bool readSint64FromHostEndianArray(IList<byte> src, int offset, out long value)
        { return m_HostIsLitttleEndian ? readSint64FromLittleEndianArray(src, offset, out value) : readSint64FromBigEndianArray(src, offset, out value); }

        public bool readUint8FromHostEndianArray(IList<byte> src, int offset, out uint value)
        { return m_HostIsLitttleEndian ? readUint8FromLittleEndianArray(src, offset, out value) : readUint8FromBigEndianArray(src, offset, out value); }

        public bool readUint16FromHostEndianArray(IList<byte> src, int offset, out uint value)
        { return m_HostIsLitttleEndian ? readUint16FromLittleEndianArray(src, offset, out value) : readUint16FromBigEndianArray(src, offset, out value); }

        public bool readUint32FromHostEndianArray(IList<byte> src, int offset, out uint value)
        { return m_HostIsLitttleEndian ? readUint32FromLittleEndianArray(src, offset, out value) : readUint32FromBigEndianArray(src, offset, out value); }

        public bool readUint64FromHostEndianArray(IList<byte> src, int offset, out ulong value)
        { return m_HostIsLitttleEndian ? readUint64FromLittleEndianArray(src, offset, out value) : readUint64FromBigEndianArray(src, offset, out value); }

        /// <summary>
        /// Returns the result of the underlying read; value ends up either as the number's decimal
        /// text, the decoded string, or the "Unknown type:" text.
        /// </summary>
        public bool readFromArrayAsString(IList<byte> src, int offset, uint typeNo, out string value)
        {
            bool res = false;
            long l;
            ulong ul;
            uint ui = 0;
            int i = 0;
            // Preset so that codes with no handler (11 to 16, 20, and anything outside the cases
            // and the 801 to 899 range) leave this text and return false.
            value = "Unknown type:" + typeNo.ToString();
            switch (typeNo)
            {
                // Several codes share a reader: 1, 6 and 17 all read one unsigned byte, and 4 and
                // 10 both read a signed 32-bit value. On a failed read the out value is 0, so
                // value becomes "0" while res is false.
                case 1: res = readUint8FromHostEndianArray(src, offset, out ui); value = ui.ToString(); break;
                case 2: res = readSint8FromHostEndianArray(src, offset, out i); value = i.ToString(); break;
                case 3: res = readSint16FromHostEndianArray(src, offset, out i); value = i.ToString(); break;
                case 4: res = readSint32FromHostEndianArray(src, offset, out i); value = i.ToString(); break;
                case 5: res = readSint64FromHostEndianArray(src, offset, out l); value = l.ToString(); break;
                case 6: res = readUint8FromHostEndianArray(src, offset, out ui); value = ui.ToString(); break;
                case 7: res = readUint16FromHostEndianArray(src, offset, out ui); value = ui.ToString(); break;
                case 8: res = readUint32FromHostEndianArray(src, offset, out ui); value = ui.ToString(); break;
                case 9: res = readUint64FromHostEndianArray(src, offset, out ul); value = ul.ToString(); break;
                case 10: res = readSint32FromHostEndianArray(src, offset, out i); value = i.ToString(); break;
                case 17: res = readUint8FromHostEndianArray(src, offset, out ui); value = ui.ToString(); break;
                case 18: res = readUint16FromHostEndianArray(src, offset, out ui); value = ui.ToString(); break;
                case 19: res = readUint32FromHostEndianArray(src, offset, out ui); value = ui.ToString(); break;
                // These codes are matched on purpose so they skip the default branch and keep the
                // "Unknown type:" text with res false.
                case 11: break;
                case 12: break;
                case 13: break;
                case 14: break;
                case 15: break;
                case 16: break;
                case 20: break;
                default:
                    // The code above 800 is the maximum byte length of the string; for example
                    // typeNo 812 reads at most 12 bytes, stopping earlier at a zero byte.
                    if (typeNo > 800 && typeNo <= 899)
                    {
                        // UTF-8 strings.
                        int slen = (int)typeNo - 800;
                        int rlen;
                        // rlen, the count of bytes consumed, is not passed back to the caller.
                        res = readUTF8StringFromArray(src, offset, slen, out rlen, out value);
                    }
                    break;
            }
            return res;
        }

        /// <summary>
        /// The signed writers pass the int through unchanged, and the statics reinterpret it as
        /// uint so the two's complement bits are kept.
        /// </summary>
        public bool writeSint8ToHostEndianArray(IList<byte> dst, int offset, int value)
        { return m_HostIsLitttleEndian ? writeSint8ToLittleEndianArray(dst, offset, value) : writeSint8ToBigEndianArray(dst, offset, value); }

        public bool writeSint16ToHostEndianArray(IList<byte> dst, int offset, int value)
        { return m_HostIsLitttleEndian ? writeSint16ToLittleEndianArray(dst, offset, value) : writeSint16ToBigEndianArray(dst, offset, value); }

        public bool writeSint32ToHostEndianArray(IList<byte> dst, int offset, int value)
        { return m_HostIsLitttleEndian ? writeSint32ToLittleEndianArray(dst, offset, value) : writeSint32ToBigEndianArray(dst, offset, value); }

        public bool writeUint8ToHostEndianArray(IList<byte> dst, int offset, uint value)
        { return m_HostIsLitttleEndian ? writeUint8ToLittleEndianArray(dst, offset, value) : writeUint8ToBigEndianArray(dst, offset, value); }

        public bool writeUint16ToHostEndianArray(IList<byte> dst, int offset, uint value)
        { return m_HostIsLitttleEndian ? writeUint16ToLittleEndianArray(dst, offset, value) : writeUint16ToBigEndianArray(dst, offset, value); }

        public bool writeUint32ToHostEndianArray(IList<byte> dst, int offset, uint value)
        { return m_HostIsLitttleEndian ? writeUint32ToLittleEndianArray(dst, offset, value) : writeUint32ToBigEndianArray(dst, offset, value); }


        // Functions for Big Endian (MOTOROLA) Byte Order.
        public static bool readMtrFromBigEndianArray(IList<byte> src, int offset, CommUtils.clsMtr mtr)
        {
            // Needs six bytes from offset; on a short list mtr is left as it was. Each field is a
            // 16-bit unsigned value, high byte first, so bytes 0x01,0x02 give 258.
            if (src.Count < offset + 6) { return false; }
            mtr.m_Module = (src[offset] << 8) + src[offset + 1];
            mtr.m_Table = (src[offset + 2] << 8) + src[offset + 3];
            mtr.m_Row = (src[offset + 4] << 8) + src[offset + 5];
            return true;
        }

        public static bool readSint8FromBigEndianArray(IList<byte> src, int offset, out int value)
        {
            value = 0;
            if (src.Count < offset + 1) { return false; }
            // Shifting the byte into the top of a short and then arithmetic-shifting back by 8
            // sign-extends it: 0xFF becomes 0xFF00, which is -256 as a short, and -256 >> 8 is -1.
            value = (short)(src[offset] << 8); value >>= 8;
            return true;
        }

        /// <summary>
        /// Assembles the 16 bits as an unsigned number first and then maps the upper half to
        /// negatives.
        /// </summary>
        public static bool readSint16FromBigEndianArray(IList<byte> src, int offset, out int value)
        {
            value = 0;
            if (src.Count < offset + 2) { return false; }
            int tmp = src[offset + 1];
            tmp |= src[offset] << 8;
            // Example: bytes 0xFF,0xFE build 65534, which is above 32767, so the result is 65534 -
            // 65536 = -2.
            if (tmp > 32767) { tmp -= 65536; }
            value = tmp;
            return true;
        }

        public static bool readSint32FromBigEndianArray(IList<byte> src, int offset, out int value)
        {
            value = 0;
            if (src.Count < offset + 4) { return false; }
            int tmp = src[offset + 3];
            tmp |= src[offset + 2] << 8;
            tmp |= src[offset + 1] << 16;
            // Casting the top byte to sbyte makes it negative when its high bit is set; after the
            // shift its low 24 bits are zero, so the ORs above remain intact and the int carries
            // the correct sign.
            tmp |= (sbyte)src[offset] << 24;
            value = tmp;
            return true;
        }

        /// <summary>
        /// No explicit sign handling is needed here because the shift by 56 places the top byte's
        /// high bit straight into the sign bit of the long.
        /// </summary>
        public static bool readSint64FromBigEndianArray(IList<byte> src, int offset, out long value)
        {
            value = 0;
            if (src.Count < offset + 8) { return false; }
            value = src[offset + 7];
            value |= (long)src[offset + 6] << 8;
            value |= (long)src[offset + 5] << 16;
            value |= (long)src[offset + 4] << 24;
            value |= (long)src[offset + 3] << 32;
            value |= (long)src[offset + 2] << 40;
            value |= (long)src[offset + 1] << 48;
            value |= (long)src[offset] << 56;
            return true;
        }

        public static bool readUint8FromBigEndianArray(IList<byte> src, int offset, out uint value)
        {
            value = 0;
            if (src.Count < offset + 1) { return false; }
            value = src[offset];
            return true;
        }

        /// <summary>
        /// Unsigned readers widen each byte to uint or ulong before shifting so the high bytes are
        /// not treated as signed.
        /// </summary>
        public static bool readUint16FromBigEndianArray(IList<byte> src, int offset, out uint value)
        {
            value = 0;
            if (src.Count < offset + 2) { return false; }
            uint tmp = src[offset + 1];
            tmp |= (uint)src[offset] << 8;
            value = tmp;
            return true;
        }

        public static bool readUint32FromBigEndianArray(IList<byte> src, int offset, out uint value)
        {
            value = 0;
            if (src.Count < offset + 4) { return false; }
            uint tmp = src[offset + 3];
            tmp |= (uint)src[offset + 2] << 8;
            tmp |= (uint)src[offset + 1] << 16;
            tmp |= (uint)src[offset] << 24;
            value = tmp;
            return true;
        }

        public static bool readUint64FromBigEndianArray(IList<byte> src, int offset, out ulong value)
        {
            value = 0;
            if (src.Count < offset + 8) { return false; }
            value = src[offset + 7];
            value |= (ulong)src[offset + 6] << 8;
            value |= (ulong)src[offset + 5] << 16;
            value |= (ulong)src[offset + 4] << 24;
            value |= (ulong)src[offset + 3] << 32;
            value |= (ulong)src[offset + 2] << 40;
            value |= (ulong)src[offset + 1] << 48;
            value |= (ulong)src[offset] << 56;
            return true;
        }

        // Generic reader from little or big endian arrays
        public static bool readNBytesFromArray(IList<byte> src, int bytes, int offset, bool littleEndian, bool signed, out long value)
        {
            // Unlike the fixed-width readers, this one also rejects a negative offset and any byte
            // count outside 1 to 8.
            value = 0;
            if (offset < 0 || bytes < 1 || bytes > 8 || src.Count < offset + bytes) { return false; }
            ulong tmp = 0;
            if (littleEndian)
            {
                for (int i = 0; i < bytes; ++i)
                { tmp |= (ulong)src[offset + i] << i * 8; }
            }
            else
            {
                // Big-endian input is walked from its last byte, so the byte at offset + bytes - 1
                // lands in the lowest 8 bits.
                for (int i = 0; i < bytes; ++i)
                { tmp |= (ulong)src[offset + bytes - i - 1] << i * 8; }
            }
            // negbit is the top bit of the assembled width, for example 0x8000 when bytes is 2;
            // unsigned reads skip it and are zero-extended.
            ulong negbit = signed ? tmp & (1UL << (8 * bytes - 1)) : 0;
            // Example: a signed little-endian read of 0xFE,0xFF gives tmp 0xFFFE; bit 15 is set,
            // so bytes 2 to 7 are filled with 0xFF and the result is -2.
            if (negbit != 0)
            {
                // Sign extension
                for (int i = bytes; i < 8; ++i)
                { tmp |= (ulong)0xFF << (i * 8); }
            }
            // For an unsigned 8-byte read with the top bit set, this cast gives a negative long;
            // the bit pattern is still the full ulong value.
            value = (long)tmp;
            return true;
        }

        // Functions for little endian (INTEL) Byte Order.
        public static bool readSint8FromLittleEndianArray(IList<byte> src, int offset, out int value)
        { return readSint8FromBigEndianArray(src, offset, out value); }

        /// <summary>
        /// The first byte is the low byte here, the reverse of the big-endian reader.
        /// </summary>
        public static bool readSint16FromLittleEndianArray(IList<byte> src, int offset, out int value)
        {
            value = 0;
            if (src.Count < offset + 2) { return false; }
            int tmp = src[offset];
            tmp |= src[offset + 1] << 8;
            // The cast to short keeps only the low 16 bits and sign-extends them back to int, so
            // 0xFFFE becomes -2.
            tmp = (short)tmp; // let C# sign extend it
            value = tmp;
            return true;
        }

        public static bool readSint32FromLittleEndianArray(IList<byte> src, int offset, out int value)
        {
            value = 0;
            if (src.Count < offset + 4) { return false; }
            int tmp = src[offset];
            tmp |= src[offset + 1] << 8;
            tmp |= src[offset + 2] << 16;
            // Shifting the top byte by 24 moves its high bit into the int's sign bit, so no
            // separate sign step is needed.
            tmp |= src[offset + 3] << 24;
            value = tmp;
            return true;
        }

        public static bool readSint64FromLittleEndianArray(IList<byte> src, int offset, out long value)
        {
            value = 0;
            if (src.Count < offset + 8) { return false; }
            value = src[offset];
            value |= (long)src[offset + 1] << 8;
            value |= (long)src[offset + 2] << 16;
            value |= (long)src[offset + 3] << 24;
            value |= (long)src[offset + 4] << 32;
            value |= (long)src[offset + 5] << 40;
            value |= (long)src[offset + 6] << 48;
            value |= (long)src[offset + 7] << 56;
            return true;
        }

        public static bool readUint8FromLittleEndianArray(IList<byte> src, int offset, out uint value)
        { return readUint8FromBigEndianArray(src, offset, out value); }

        /// <summary>
        /// Same assembly as the big-endian version, with byte order reversed: offset holds the
        /// least significant byte.
        /// </summary>
        public static bool readUint16FromLittleEndianArray(IList<byte> src, int offset, out uint value)
        {
            value = 0;
            if (src.Count < offset + 2) { return false; }
            uint tmp = src[offset];
            tmp |= (uint)src[offset + 1] << 8;
            value = tmp;
            return true;
        }

        public static bool readUint32FromLittleEndianArray(IList<byte> src, int offset, out uint value)
        {
            value = 0;
            if (src.Count < offset + 4) { return false; }
            uint tmp = src[offset];
            tmp |= (uint)src[offset + 1] << 8;
            tmp |= (uint)src[offset + 2] << 16;
            tmp |= (uint)src[offset + 3] << 24;
            value = tmp;
            return true;
        }

        public static bool readUint64FromLittleEndianArray(IList<byte> src, int offset, out ulong value)
        {
            value = 0;
            if (src.Count < offset + 8) { return false; }
            value = src[offset];
            value |= (ulong)src[offset + 1] << 8;
            value |= (ulong)src[offset + 2] << 16;
            value |= (ulong)src[offset + 3] << 24;
            value |= (ulong)src[offset + 4] << 32;
            value |= (ulong)src[offset + 5] << 40;
            value |= (ulong)src[offset + 6] << 48;
            value |= (ulong)src[offset + 7] << 56;
            return true;
        }

        // Functions for strings

        // outputs the number of bytes that were used to find the NULL terminator
        // Reading stops at the NULL terminator or after maxByteSize bytes.
        // Returns false only if the array could not be read.
        public static bool readUTF8StringFromArray(IList<byte> src, int offset, int maxByteSize, out int readBytes, out string value)
        {
            // value and readBytes are set before any indexing so they are defined on every return
            // path.
            value = "";
            // Clamps the limit to the bytes remaining after offset, so with 5 bytes left and a
            // limit of 20 at most 5 are read.
            if (maxByteSize > src.Count - offset) { maxByteSize = src.Count - offset; }
            readBytes = 0;
            List<byte> bytes = new List<byte>();
            // readBytes counts data bytes plus the terminator when one is found; with a limit of
            // 10 and input 'A','B',0 it ends as 3 and value is "AB".
            while (readBytes < maxByteSize)
            {
                // Indexing errors, for example from a negative offset, are caught and reported as
                // false, with value left as "".
                try
                {
                    if (src[offset + readBytes] == 0) { readBytes++; value = System.Text.Encoding.UTF8.GetString(bytes.ToArray()); return true; }
                    bytes.Add(src[offset + readBytes]);
                }
                catch (Exception) { return false; }
                ++readBytes;
            }
            // Reached when no zero byte lies within the limit; readBytes then equals the clamped
            // limit and all bytes read are decoded.
            value = System.Text.Encoding.UTF8.GetString(bytes.ToArray());
            return true;
        }

        // Functions to write numbers into byte arrays in INTEL byte oder, aka little endian.
        public static bool writeUint8ToLittleEndianArray(IList<byte> dst, int offset, uint value)
        {
            // Writers check the space needed from offset and return false without touching dst if
            // it is too short.
            if (offset + 1 > dst.Count) { return false; }
            dst[offset] = (byte)(value & 0xFF);
            return true;
        }

        /// <summary>
        /// The value is masked per byte, so bits beyond the written width are dropped: 0x12345
        /// written as 16 bits stores 0x45, 0x23.
        /// </summary>
        public static bool writeUint16ToLittleEndianArray(IList<byte> dst, int offset, uint value)
        {
            if (offset + 2 > dst.Count) { return false; }
            dst[offset] = (byte)(value & 0xFF);
            dst[offset + 1] = (byte)((value >> 8) & 0xFF);
            return true;
        }

        public static bool writeUint32ToLittleEndianArray(IList<byte> dst, int offset, uint value)
        {
            if (offset + 4 > dst.Count) { return false; }
            dst[offset] = (byte)(value & 0xFF);
            dst[offset + 1] = (byte)((value >> 8) & 0xFF);
            dst[offset + 2] = (byte)((value >> 16) & 0xFF);
            dst[offset + 3] = (byte)((value >> 24) & 0xFF);
            return true;
        }

        /// <summary>
        /// Casting to uint keeps the two's complement bits, so -2 written as 16 bits little-endian
        /// stores 0xFE, 0xFF.
        /// </summary>
        public static bool writeSint8ToLittleEndianArray(IList<byte> dst, int offset, int value)
        { return writeUint8ToLittleEndianArray(dst, offset, (uint)value); }

        public static bool writeSint16ToLittleEndianArray(IList<byte> dst, int offset, int value)
        { return writeUint16ToLittleEndianArray(dst, offset, (uint)value); }

        public static bool writeSint32ToLittleEndianArray(IList<byte> dst, int offset, int value)
        { return writeUint32ToLittleEndianArray(dst, offset, (uint)value); }


        // Functions to write numbers into byte arrays in MOTOROLA byte oder, aka big endian.
        public static bool writeUint8ToBigEndianArray(IList<byte> dst, int offset, uint value)
        { return writeUint8ToLittleEndianArray(dst, offset, value); }

        /// <summary>
        /// Same bytes as the little-endian writer, stored in reverse: the high byte goes to offset.
        /// </summary>
        public static bool writeUint16ToBigEndianArray(IList<byte> dst, int offset, uint value)
        {
            if (offset + 2 > dst.Count) { return false; }
            dst[offset + 1] = (byte)(value & 0xFF);
            dst[offset] = (byte)((value >> 8) & 0xFF);
            return true;
        }

        /// <summary>
        /// Example: 0x11223344 is stored as 0x11, 0x22, 0x33, 0x44 from offset.
        /// </summary>
        public static bool writeUint32ToBigEndianArray(IList<byte> dst, int offset, uint value)
        {
            if (offset + 4 > dst.Count) { return false; }
            dst[offset + 3] = (byte)(value & 0xFF);
            dst[offset + 2] = (byte)((value >> 8) & 0xFF);
            dst[offset + 1] = (byte)((value >> 16) & 0xFF);
            dst[offset] = (byte)((value >> 24) & 0xFF);
            return true;
        }

        /// <summary>
        /// A single byte has no order, so the big-endian 8-bit writers reuse the little-endian one.
        /// </summary>
        public static bool writeSint8ToBigEndianArray(IList<byte> dst, int offset, int value)
        { return writeUint8ToBigEndianArray(dst, offset, (uint)value); }

        public static bool writeSint16ToBigEndianArray(IList<byte> dst, int offset, int value)
        { return writeUint16ToBigEndianArray(dst, offset, (uint)value); }

        public static bool writeSint32ToBigEndianArray(IList<byte> dst, int offset, int value)
        { return writeUint32ToBigEndianArray(dst, offset, (uint)value); }

        /// <summary>
        /// Writes the low bytes bytes of value; a signed or unsigned reading is left to whoever
        /// reads them back.
        /// </summary>
        public static bool writeNBytesToArray(IList<byte> dst, int bytes, int offset, bool littleEndian, long value)
        {
            // A count of zero passes this check when offset is within dst and writes nothing,
            // returning true.
            if (bytes > 8 || offset + bytes > dst.Count) { return false; }
            if (littleEndian)
            {
                for (int i = 0; i < bytes; ++i)
                { dst[offset + i] = (byte)((value >> (i * 8)) & 0xFF); }
            }
            else
            {
                // The least significant byte goes to the last position, so 0x0102 with bytes 2
                // stores 0x01, 0x02.
                for (int i = 0; i < bytes; ++i)
                { dst[offset + bytes - i - 1] = (byte)((value >> (i * 8)) & 0xFF); }
            }
            return true;
        }
    }
}
