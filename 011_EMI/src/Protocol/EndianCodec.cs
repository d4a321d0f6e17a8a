namespace Protocol {

using System;

using System.Collections.Generic;

/// <summary>
/// Holds a single byte-order flag; all other methods are static and take the buffer, offset and
/// output explicitly, so an instance can be shared only as far as that flag allows.
/// </summary>
public class EndianCodec
{
    /// <summary>
    /// Selects which of each pair of static routines the instance methods use; the constructor
    /// overwrites this initializer.
    /// </summary>
    private bool isLittleEndian = false;


    public EndianCodec(
        )
    {
        // The starting byte order depends on whether the integer stored under key 1020 is nonzero,
        // not on a literal.
        isLittleEndian = NumericReader.ReadInt32(1020) != 0;
    }
    public bool LittleEndian { get { return isLittleEndian; }
                               set { isLittleEndian = value; } }
    /// <summary>
    /// The getter converts the flag to 0 or 1 and compares that with the integer under key 0; the
    /// setter stores whether the given value, as 0 or 1, equals the integer under key 4. Neither
    /// side simply negates the flag.
    /// </summary>
    public bool BigEndian {
        get { return ((isLittleEndian) ? 1 : 0) == NumericReader.ReadInt32(0); }
                               set { isLittleEndian = ((value) ? 1 : 0) ==
                                                      NumericReader.ReadInt32(4); } }

    /// <summary>
    /// Both branches end in TryDecodeInt16, because TryDecodeInt16Copy only forwards to it, so the
    /// flag does not change this result.
    /// </summary>
    public bool TryReadInt16(IList<byte> buffer,
                             int offset,
                             out int value)
    {
        if (isLittleEndian) {
            return TryDecodeInt16Copy(buffer,
                                      offset,
                                      out value);
        } else {
            return TryDecodeInt16(buffer,
                                  offset,
                                  out value);
        }
    }

    /// <summary>
    /// The little-endian branch adds the byte at offset unshifted and the next byte shifted; the
    /// other branch does the reverse pairing. Both truncate to short, so the result is
    /// sign-extended.
    /// </summary>
    public bool TryReadInt16Swapped(IList<byte> buffer,
                                    int offset,
                                    out int value)
    {
        if (isLittleEndian) {
            return TryDecodeInt16Checked(buffer, offset,
                                         out value);
        } else {
            return TryDecodeInt16Reversed(buffer, offset,
                                          out value);
        }
    }


    /// <summary>
    /// The little-endian branch calls TryDecodeInt24 and the other calls TryDecodeInt32; each of
    /// those reads four bytes at offset plus looked-up deltas.
    /// </summary>
    public bool TryReadInt24(IList<byte> buffer,
                             int offset,
                             out int value)
    {
        if (isLittleEndian) {
            return TryDecodeInt24(buffer, offset,
                                  out value);
        } else {
            return TryDecodeInt32(buffer, offset,
                                  out value);
        }
    }

    /// <summary>
    /// The little-endian branch adds the byte at offset unshifted; TryDecodeInt64 instead shifts
    /// the byte at offset by the last looked-up amount.
    /// </summary>
    public bool TryReadInt64(IList<byte> buffer,
                             int offset,
                             out long value)
    {
        if (isLittleEndian) {
            return TryDecodeInt64Reversed(buffer, offset,
                                          out value);
        } else {
            return TryDecodeInt64(buffer, offset,
                                  out value);
        }
    }

    /// <summary>
    /// Both branches reach TryDecodeByte, since TryDecodeByteCopy only forwards to it, so the flag
    /// has no effect on single bytes.
    /// </summary>
    public bool TryReadByte(IList<byte> buffer,
                            int offset,
                            out uint value)
    {
        if (isLittleEndian) {
            return TryDecodeByteCopy(buffer, offset,
                                     out value);
        } else {
            return TryDecodeByte(buffer, offset,
                                 out value);
        }
    }

    /// <summary>
    /// As with the 32- and 64-bit readers, the Reversed decoder adds the byte at offset unshifted
    /// and shifts the following byte(s).
    /// </summary>
    public bool TryReadUInt16(IList<byte> buffer,
                              int offset,
                              out uint value)
    {
        if (isLittleEndian) {
            return TryDecodeUInt16Reversed(buffer, offset,
                                           out value);
        } else {
            return TryDecodeUInt16(buffer, offset,
                                   out value);
        }
    }

    /// <summary>
    /// The Reversed decoder takes the byte at offset into the unshifted position; TryDecodeUInt32
    /// shifts the byte at offset by its last looked-up amount.
    /// </summary>
    public bool TryReadUInt32(IList<byte> buffer,
                              int offset,
                              out uint value)
    {
        if (isLittleEndian) {
            return TryDecodeUInt32Reversed(buffer, offset,
                                           out value);
        } else {
            return TryDecodeUInt32(buffer, offset,
                                   out value);
        }
    }

    /// <summary>
    /// Chooses between the two eight-byte unsigned decoders; either one reports failure when fewer
    /// bytes remain than its looked-up size.
    /// </summary>
    public bool TryReadUInt64(IList<byte> buffer,
                              int offset,
                              out ulong value)
    {
        if (isLittleEndian) {
            return TryDecodeUInt64Reversed(buffer, offset,
                                           out value);
        } else {
            return TryDecodeUInt64(buffer, offset,
                                   out value);
        }
    }


    /// <summary>
    /// Decodes the field described by typeCode and returns it as text; the bool result is the
    /// chosen reader's success flag. Codes the switch does not handle keep the initial result and
    /// text set below.
    /// </summary>
    public bool TryReadValue(IList<byte> buffer,
                             int offset,
                             uint typeCode,
                             out string value)
    {
        // The initial result, the uint and int scratch values and the fallback text are set here;
        // codes that skip every read return them unchanged.
        bool result = NumericReader.ReadInt32(8) != 0;

        long longValue;
        ulong ulongValue;
        uint uintValue = (uint)NumericReader.ReadInt32(12);
        int intValue = NumericReader.ReadInt32(16);
        // The fallback text joins a looked-up string with typeCode converted by
        // InstanceHolder13.Convert, so callers can still show a code that was not decoded.
        value = TextConverter.Concat(StringReader.ReadString(1), InstanceHolder13.Convert(ref typeCode));
        int length;
        int bytesRead;

        uint code = typeCode;
        // The switch key is typeCode minus a looked-up base. For example, typeCode equal to that
        // base plus 7 selects the UInt32 reader. A typeCode too large for int wraps to a negative
        // key when cast and lands in default.
        switch (((int)code) - NumericReader.ReadInt32(20)) {
        // Keys 0, 5 and 16 all read one byte and format it as unsigned through InstanceHolder13.
        case 0:
            result = TryReadByte(buffer, offset, out uintValue);
            value = InstanceHolder13.Convert(ref uintValue);
            break;
        case 1:
            result = TryReadInt16(buffer, offset, out intValue);
            value = Int32Converter.Convert(ref intValue);
            break;
        // Key 2 uses the swapped 16-bit reader, while key 1 uses TryReadInt16, which ignores the
        // byte-order flag.
        case 2:
            result = TryReadInt16Swapped(buffer, offset, out intValue);
            value = Int32Converter.Convert(ref intValue);
            break;
        case 3:
            result = TryReadInt24(buffer, offset, out intValue);
            value = Int32Converter.Convert(ref intValue);
            break;
        // The 64-bit signed read is the only case that formats through InstanceHolder2.
        case 4:
            result = TryReadInt64(buffer, offset, out longValue);
            value = InstanceHolder2.Convert(ref longValue);
            break;
        case 5:
            result = TryReadByte(buffer, offset, out uintValue);
            value = InstanceHolder13.Convert(ref uintValue);
            break;
        case 6:
            result = TryReadUInt16(buffer, offset, out uintValue);
            value = InstanceHolder13.Convert(ref uintValue);
            break;
        case 7:
            result = TryReadUInt32(buffer, offset, out uintValue);
            value = InstanceHolder13.Convert(ref uintValue);
            break;
        // The 64-bit unsigned read is the only case that formats through InstanceHolder10.
        case 8:
            result = TryReadUInt64(buffer, offset, out ulongValue);
            value = InstanceHolder10.Convert(ref ulongValue);
            break;
        // Key 9 repeats key 3: both use TryReadInt24 and format as int.
        case 9:
            result = TryReadInt24(buffer, offset, out intValue);
            value = Int32Converter.Convert(ref intValue);
            break;
        // Keys 16 to 18 repeat the unsigned readers of keys 5 to 7.
        case 16:
            result = TryReadByte(buffer, offset, out uintValue);
            value = InstanceHolder13.Convert(ref uintValue);
            break;
        case 17:
            result = TryReadUInt16(buffer, offset, out uintValue);
            value = InstanceHolder13.Convert(ref uintValue);
            break;
        case 18:
            result = TryReadUInt32(buffer, offset, out uintValue);
            value = InstanceHolder13.Convert(ref uintValue);
            break;
        // These keys match on purpose so they do not fall into the string branch; result and text
        // stay at their initial values.
        case 10:
        case 11:
        case 12:
        case 13:
        case 14:
        case 15:
        case 19:
            break;
        // Any key outside 0 to 19, including negative keys, reaches here. A string is read only
        // when typeCode lies above the bound under key 24 and at or below the bound under key 28.
        default:
            if (typeCode > (uint)NumericReader.ReadInt32(24)) {
                if (typeCode <= (uint)NumericReader.ReadInt32(28)) {
                    // The maximum string length is taken from the code itself. For example, a
                    // typeCode that is 12 above the base under key 32 allows up to 12 bytes.
                    // TryDecodeString's byte count is not used here.
                    length = (int)typeCode - NumericReader.ReadInt32(32);
                    result = TryDecodeString(buffer, offset, length, out bytesRead, out value);
                }
            }
            break;
        }
        // For a typeCode outside the string range in the default case, this is still the initial
        // looked-up result.
        return result;
    }

    /// <summary>
    /// Both branches reach TryEncodeByte, the second through two forwarding wrappers, so the byte
    /// order has no effect on single bytes.
    /// </summary>
    public bool TryWriteByte(IList<byte> buffer,
                             int offset,
                             int value)
    {
        if (isLittleEndian) {
            return TryEncodeByteFromInt(buffer, offset,
                                        value);
        } else {
            return TryEncodeByteFromIntCopy(buffer, offset,
                                            value);
        }
    }

    /// <summary>
    /// The little-endian branch writes the masked low byte at offset; the other branch writes it at
    /// offset plus a looked-up delta and puts the shifted byte at offset.
    /// </summary>
    public bool TryWriteInt16(IList<byte> buffer,
                              int offset,
                              int value)
    {
        if (isLittleEndian) {
            return TryEncodeInt16FromInt(buffer, offset,
                                         value);
        } else {
            return TryEncodeUInt16ReversedFromInt(buffer, offset,
                                                  value);
        }
    }

    /// <summary>
    /// This is the four-byte form of the same split: TryEncodeUInt32 puts the low byte at offset,
    /// and the Reversed encoder puts the shifted-out byte at offset.
    /// </summary>
    public bool TryWriteInt32(IList<byte> buffer,
                              int offset,
                              int value)
    {
        if (isLittleEndian) {
            return TryEncodeInt32FromInt(buffer, offset,
                                         value);
        } else {
            return TryEncodeUInt32ReversedFromInt(buffer, offset,
                                                  value);
        }
    }

    /// <summary>
    /// Takes the uint overloads directly; both branches store only value masked by a looked-up
    /// mask.
    /// </summary>
    public bool TryWriteByteUnsigned(IList<byte> buffer,
                                     int offset,
                                     uint value)
    {
        if (isLittleEndian) {
            return TryEncodeByte(buffer, offset,
                                 value);
        } else {
            return TryEncodeByteCopy(buffer, offset,
                                     value);
        }
    }

    /// <summary>
    /// The unsigned 16-bit writer splits value into two masked bytes. The order they are placed in
    /// depends on the flag.
    /// </summary>
    public bool TryWriteUInt16(IList<byte> buffer,
                               int offset,
                               uint value)
    {
        if (isLittleEndian) {
            return TryEncodeUInt16(buffer, offset,
                                   value);
        } else {
            return TryEncodeUInt16Reversed(buffer, offset,
                                           value);
        }
    }

    /// <summary>
    /// The unsigned 32-bit writer splits value into four masked bytes; any bits beyond those masks
    /// are dropped.
    /// </summary>
    public bool TryWriteUInt32(IList<byte> buffer,
                               int offset,
                               uint value)
    {
        if (isLittleEndian) {
            return TryEncodeUInt32(buffer, offset,
                                   value);
        } else {
            return TryEncodeUInt32Reversed(buffer, offset,
                                           value);
        }
    }

// static methods:
    public static bool TryDecodeDecimal(IList<byte> buffer,
                                        int offset,
                                        Record record)
    {
        // The record is left untouched when fewer bytes remain than the looked-up size, so callers
        // must check the result before using its words.
        if (BufferLength.Get(buffer) < offset +
                       NumericReader.ReadInt32(36)) {
            return NumericReader.ReadInt32(40) != 0;
        }

        // Each word is one byte shifted left plus a second byte, read at offset plus looked-up
        // deltas; the three assignments consume consecutive byte pairs in the order given by those
        // deltas.
        record.FirstWord = (ByteReader.Read(buffer,
                                            offset) <<
                            NumericReader.ReadInt32(44)) +
                           ByteReader.Read(buffer,
                                           offset +
                                           NumericReader.ReadInt32(48));
        record.SecondWord = (ByteReader.Read(buffer,
                                             offset +
                                             NumericReader.ReadInt32(52)) <<
                             NumericReader.ReadInt32(56)) +
                            ByteReader.Read(buffer,
                                            offset +
                                            NumericReader.ReadInt32(60));
        record.ThirdWord = (ByteReader.Read(buffer,
                                            offset +
                                            NumericReader.ReadInt32(64)) <<
                            NumericReader.ReadInt32(68)) +
                           ByteReader.Read(buffer,
                                           offset +
                                           NumericReader.ReadInt32(72));
        return NumericReader.ReadInt32(76) != 0;
    }

    /// <summary>
    /// Fills value with a looked-up default first, so the out parameter is assigned even when the
    /// length check fails.
    /// </summary>
    public static bool TryDecodeInt16(IList<byte> buffer,
                                      int offset,
                                      out int value)
    {
        value = NumericReader.ReadInt32(80);
        if (BufferLength.Get(buffer) < offset +
                       NumericReader.ReadInt32(84)) {
            return NumericReader.ReadInt32(88) != 0;
        }

        // Only the byte at offset is read. It is shifted left, truncated to short so the top bit
        // of the 16-bit result becomes the sign, and then right-shifted on int, which copies that
        // sign bit downward.
        value = (short)((ByteReader.Read(buffer,
                                         offset) <<
                         NumericReader.ReadInt32(92)));
        value = value >> NumericReader.ReadInt32(96);
        return NumericReader.ReadInt32(100) != 0;
    }

    /// <summary>
    /// The byte at offset plus a delta goes into the unshifted low position and the byte at offset
    /// is shifted above it.
    /// </summary>
    public static bool TryDecodeInt16Reversed(IList<byte> buffer,
                                              int offset,
                                              out int value)
    {
        value = NumericReader.ReadInt32(104);
        if (BufferLength.Get(buffer) < offset +
                       NumericReader.ReadInt32(108)) {
            return NumericReader.ReadInt32(112) != 0;
        }

        value = ByteReader.Read(buffer,
                                offset +
                                NumericReader.ReadInt32(116));
        value = value +
                (ByteReader.Read(buffer,
                                 offset) <<
                 NumericReader.ReadInt32(120));
        // The cast keeps the low 16 bits and sign-extends. For example, a sum of 0xFF80 (65408)
        // becomes -128.
        value = (short)value;
        return NumericReader.ReadInt32(124) != 0;
    }

    /// <summary>
    /// Builds an int from four bytes; the byte at offset is shifted by the last looked-up amount.
    /// No short cast is applied, so the sign comes from whichever byte lands in the top bits.
    /// </summary>
    public static bool TryDecodeInt32(IList<byte> buffer,
                                      int offset,
                                      out int value)
    {
        value = NumericReader.ReadInt32(128);
        if (BufferLength.Get(buffer) < offset +
                       NumericReader.ReadInt32(132)) {
            return NumericReader.ReadInt32(136) != 0;
        }

        // The first byte read, at offset plus a looked-up delta, is added unshifted.
        value = ByteReader.Read(buffer,
                                offset +
                                NumericReader.ReadInt32(140));
        value = value +
                (ByteReader.Read(buffer,
                                 offset +
                                 NumericReader.ReadInt32(144)) <<
                 NumericReader.ReadInt32(148));
        value = value +
                (ByteReader.Read(buffer,
                                 offset +
                                 NumericReader.ReadInt32(152)) <<
                 NumericReader.ReadInt32(156));
        value = value +
                (ByteReader.Read(buffer,
                                 offset) <<
                 NumericReader.ReadInt32(160));
        return NumericReader.ReadInt32(164) != 0;
    }

    /// <summary>
    /// Same pattern as TryDecodeInt32 widened to eight bytes. Each byte is cast to long before
    /// shifting so that shift counts beyond int's range are not masked to int's five bits.
    /// </summary>
    public static bool TryDecodeInt64(IList<byte> buffer,
                                      int offset,
                                      out long value)
    {
        value = NumericReader.ReadInt32(168);
        if (BufferLength.Get(buffer) < offset +
                       NumericReader.ReadInt32(172)) {
            return NumericReader.ReadInt32(176) != 0;
        }

        value = ByteReader.Read(buffer,
                                offset +
                                NumericReader.ReadInt32(180));
        value = value +
                ((long)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(184)) <<
                 NumericReader.ReadInt32(188));
        value = value +
                ((long)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(192)) <<
                 NumericReader.ReadInt32(196));
        value = value +
                ((long)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(200)) <<
                 NumericReader.ReadInt32(204));
        value = value +
                ((long)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(208)) <<
                 NumericReader.ReadInt32(212));
        value = value +
                ((long)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(216)) <<
                 NumericReader.ReadInt32(220));
        value = value +
                ((long)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(224)) <<
                 NumericReader.ReadInt32(228));
        // The byte at offset gets the last looked-up shift, so in this decoder it is placed above
        // the bytes read at the other offsets.
        value = value +
                ((long)ByteReader.Read(buffer,
                                       offset) <<
                 NumericReader.ReadInt32(232));
        return NumericReader.ReadInt32(236) != 0;
    }

    /// <summary>
    /// Reads exactly one byte into value; on a short buffer value keeps the looked-up default.
    /// </summary>
    public static bool TryDecodeByte(IList<byte> buffer,
                                     int offset,
                                     out uint value)
    {
        value = (uint)NumericReader.ReadInt32(240);
        if (BufferLength.Get(buffer) < offset +
                       NumericReader.ReadInt32(244)) {
            return NumericReader.ReadInt32(248) != 0;
        }

        value = ByteReader.Read(buffer,
                                offset);
        return NumericReader.ReadInt32(252) != 0;
    }


    /// <summary>
    /// Two bytes, with the byte at offset shifted. The uint cast before the shift keeps the
    /// arithmetic unsigned.
    /// </summary>
    public static bool TryDecodeUInt16(IList<byte> buffer,
                                       int offset,
                                       out uint value)
    {
        value = (uint)NumericReader.ReadInt32(256);
        if (BufferLength.Get(buffer) < offset +
                       NumericReader.ReadInt32(260)) {
            return NumericReader.ReadInt32(264) != 0;
        }

        value = ByteReader.Read(buffer,
                                offset +
                                NumericReader.ReadInt32(268));
        value = value +
                ((uint)ByteReader.Read(buffer,
                                       offset) <<
                 NumericReader.ReadInt32(272));
        return NumericReader.ReadInt32(276) != 0;
    }

    /// <summary>
    /// Four-byte unsigned form. The byte at offset is shifted by the last looked-up amount and the
    /// byte at offset plus the first delta is added unshifted.
    /// </summary>
    public static bool TryDecodeUInt32(IList<byte> buffer,
                                       int offset,
                                       out uint value)
    {
        value = (uint)NumericReader.ReadInt32(280);
        if (BufferLength.Get(buffer) < offset +
                       NumericReader.ReadInt32(284)) {
            return NumericReader.ReadInt32(288) != 0;
        }

        value = ByteReader.Read(buffer,
                                offset +
                                NumericReader.ReadInt32(292));
        value = value +
                ((uint)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(296)) <<
                 NumericReader.ReadInt32(300));
        value = value +
                ((uint)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(304)) <<
                 NumericReader.ReadInt32(308));
        value = value +
                ((uint)ByteReader.Read(buffer,
                                       offset) <<
                 NumericReader.ReadInt32(312));
        return NumericReader.ReadInt32(316) != 0;
    }

    /// <summary>
    /// Eight-byte unsigned form. Each byte is widened to ulong before shifting so that shifts into
    /// the upper half are not lost.
    /// </summary>
    public static bool TryDecodeUInt64(IList<byte> buffer,
                                       int offset,
                                       out ulong value)
    {
        value = (ulong)NumericReader.ReadInt32(320);
        if (BufferLength.Get(buffer) < offset +
                       NumericReader.ReadInt32(324)) {
            return NumericReader.ReadInt32(328) != 0;
        }

        value = ByteReader.Read(buffer,
                                offset +
                                NumericReader.ReadInt32(332));
        value = value +
                ((ulong)ByteReader.Read(buffer,
                                        offset +
                                        NumericReader.ReadInt32(336)) <<
                 NumericReader.ReadInt32(340));
        value = value +
                ((ulong)ByteReader.Read(buffer,
                                        offset +
                                        NumericReader.ReadInt32(344)) <<
                 NumericReader.ReadInt32(348));
        value = value +
                ((ulong)ByteReader.Read(buffer,
                                        offset +
                                        NumericReader.ReadInt32(352)) <<
                 NumericReader.ReadInt32(356));
        value = value +
                ((ulong)ByteReader.Read(buffer,
                                        offset +
                                        NumericReader.ReadInt32(360)) <<
                 NumericReader.ReadInt32(364));
        value = value +
                ((ulong)ByteReader.Read(buffer,
                                        offset +
                                        NumericReader.ReadInt32(368)) <<
                 NumericReader.ReadInt32(372));
        value = value +
                ((ulong)ByteReader.Read(buffer,
                                        offset +
                                        NumericReader.ReadInt32(376)) <<
                 NumericReader.ReadInt32(380));
        value = value +
                ((ulong)ByteReader.Read(buffer,
                                        offset) <<
                 NumericReader.ReadInt32(384));
        return NumericReader.ReadInt32(388) != 0;
    }

    /// <summary>
    /// A general reader for a caller-chosen byte count. It rejects a negative-side offset or a size
    /// outside the looked-up bounds before reading, then ORs the bytes together and optionally
    /// sign-extends the result.
    /// </summary>
    public static bool TryDecodeSignedInteger(IList<byte> buffer,
                                              int size,
                                              int offset, bool littleEndian,
                                              bool signed, out long value)
    {
        value = NumericReader.ReadInt32(392);
        // The size bounds are checked before the buffer-length test, so an out-of-range size is
        // rejected even when the buffer is long enough.
        if ((offset < NumericReader.ReadInt32(396)) || (size <
                                                        NumericReader.ReadInt32(400) ||
                                                        size >
                                                        NumericReader.ReadInt32(404) ||
                                                        BufferLength.Get(buffer) < offset +
                                                        size)) {
            return NumericReader.ReadInt32(408) != 0;
        }

        long signBit;
        // Bytes are accumulated in a ulong with OR. Each byte's shift is index times a looked-up
        // step, masked by a looked-up mask (multiply binds before &).
        ulong result = (ulong)NumericReader.ReadInt32(412);
        if (littleEndian) {
            for (int index = NumericReader.ReadInt32(416);
                 index < size;
                 index += NumericReader.ReadInt32(428)) {
                // For little-endian, the byte at offset plus index is placed at shift position
                // index.
                result |= (ulong)ByteReader.Read(buffer,
                                                 offset +
                                                 index) <<
                          (index * NumericReader.ReadInt32(420) &
                           NumericReader.ReadInt32(424));
            }
        } else {
            for (int index = NumericReader.ReadInt32(432); index < size;
                 index += NumericReader.ReadInt32(448)) {
                // For big-endian, the same shift positions are filled from the other end of the
                // field: index 0 reads near offset plus size, and higher indexes move back toward
                // offset.
                result |= (ulong)ByteReader.Read(buffer,
                                                 offset +
                                                 size -
                                                 index -
                                                 NumericReader.ReadInt32(436)) <<
                          (index * NumericReader.ReadInt32(440) &
                           NumericReader.ReadInt32(444));
            }
        }

        // The shift count is (key 456 × size − key 460) & key 464, because multiply and subtract
        // bind before &; the looked-up base is shifted by that count and ANDed with the assembled
        // value to test its top bit.
        signBit = (long)result & (NumericReader.ReadInt32(452) <<
                           (NumericReader.ReadInt32(456) * size -
                            NumericReader.ReadInt32(460) &
                            NumericReader.ReadInt32(464)));
        // When signed is requested and that bit is set, higher positions are filled so the value
        // becomes negative as a long; unsigned requests skip this.
        if (signed && signBit != NumericReader.ReadInt32(468)) {
            // Starts at size and steps by a looked-up amount up to a looked-up bound, ORing a
            // looked-up pattern shifted by the step masked with a looked-up mask.
            for (int bit = size;
                 bit < NumericReader.ReadInt32(484);
                 bit += NumericReader.ReadInt32(480)) {
                result |= (ulong)NumericReader.ReadInt32(472) <<
                          (bit & NumericReader.ReadInt32(476));
            }
        }

        // Reinterprets the assembled 64 bits as long; no range check follows.
        value = (long)result;
        return NumericReader.ReadInt32(488) != 0;
    }

// STATIC METHODS WITH OUT PARAMETRS
    public static bool TryDecodeInt16Copy(IList<byte> buffer,
                                          int offset,
                                          out int value)
    {
        // Pure forwarder, so the little-endian branch of TryReadInt16 matches its big-endian
        // branch exactly.
        return TryDecodeInt16(buffer, offset,
                              out value);
    }

    /// <summary>
    /// The byte at offset goes into the unshifted low position and the byte at offset plus a delta
    /// is shifted above it; the short cast then sign-extends.
    /// </summary>
    public static bool TryDecodeInt16Checked(IList<byte> buffer,
                                             int offset,
                                             out int value)
    {
        value = NumericReader.ReadInt32(492);
        if (BufferLength.Get(buffer) < offset +
                       NumericReader.ReadInt32(496)) {
            return NumericReader.ReadInt32(500) != 0;
        }

        value = ByteReader.Read(buffer,
                                offset);
        value = value +
                (ByteReader.Read(buffer,
                                 offset +
                                 NumericReader.ReadInt32(504)) <<
                 NumericReader.ReadInt32(508));
        value = (short)value;
        return NumericReader.ReadInt32(512) != 0;
    }

    /// <summary>
    /// Reads four bytes, not three: the byte at offset unshifted, then three more at looked-up
    /// deltas and shifts. No short or sign cast is applied.
    /// </summary>
    public static bool TryDecodeInt24(IList<byte> buffer,
                                      int offset,
                                      out int value)
    {
        value = NumericReader.ReadInt32(516);
        if (BufferLength.Get(buffer) < offset +
                       NumericReader.ReadInt32(520)) {
            return NumericReader.ReadInt32(524) != 0;
        }

        value = ByteReader.Read(buffer,
                                offset);
        value = value +
                (ByteReader.Read(buffer,
                                 offset +
                                 NumericReader.ReadInt32(528)) <<
                 NumericReader.ReadInt32(532));
        value = value +
                (ByteReader.Read(buffer,
                                 offset +
                                 NumericReader.ReadInt32(536)) <<
                 NumericReader.ReadInt32(540));
        value = value +
                (ByteReader.Read(buffer,
                                 offset +
                                 NumericReader.ReadInt32(544)) <<
                 NumericReader.ReadInt32(548));
        return NumericReader.ReadInt32(552) != 0;
    }


    /// <summary>
    /// Eight-byte form in which the byte at offset is added unshifted; compare TryDecodeInt64,
    /// where the byte at offset is the one shifted last.
    /// </summary>
    public static bool TryDecodeInt64Reversed(IList<byte> buffer,
                                              int offset,
                                              out long value)
    {
        value = NumericReader.ReadInt32(556);
        if (BufferLength.Get(buffer) < offset +
                       NumericReader.ReadInt32(560)) {
            return NumericReader.ReadInt32(564) != 0;
        }

        value = ByteReader.Read(buffer,
                                offset);
        value = value +
                ((long)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(568)) <<
                 NumericReader.ReadInt32(572));
        value = value +
                ((long)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(576)) <<
                 NumericReader.ReadInt32(580));
        value = value +
                ((long)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(584)) <<
                 NumericReader.ReadInt32(588));
        value = value +
                ((long)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(592)) <<
                 NumericReader.ReadInt32(596));
        value = value +
                ((long)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(600)) <<
                 NumericReader.ReadInt32(604));
        value = value +
                ((long)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(608)) <<
                 NumericReader.ReadInt32(612));
        value = value +
                ((long)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(616)) <<
                 NumericReader.ReadInt32(620));
        return NumericReader.ReadInt32(624) != 0;
    }


    /// <summary>
    /// Forwarder kept so that both branches of TryReadByte call a distinct name; the result is
    /// identical.
    /// </summary>
    public static bool TryDecodeByteCopy(IList<byte> buffer,
                                         int offset,
                                         out uint value)
    {
        return TryDecodeByte(buffer, offset,
                             out value);
    }

    /// <summary>
    /// Two bytes with the byte at offset unshifted; on a short buffer value keeps the looked-up
    /// default and nothing is read.
    /// </summary>
    public static bool TryDecodeUInt16Reversed(IList<byte> buffer,
                                               int offset,
                                               out uint value)
    {
        value = (uint)NumericReader.ReadInt32(628);
        if (BufferLength.Get(buffer) < offset +
                       NumericReader.ReadInt32(632)) {
            return NumericReader.ReadInt32(636) != 0;
        }

        value = ByteReader.Read(buffer,
                                offset);
        value = value +
                ((uint)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(640)) <<
                 NumericReader.ReadInt32(644));
        return NumericReader.ReadInt32(648) != 0;
    }


    /// <summary>
    /// Four bytes with the byte at offset unshifted and each following delta's byte shifted by its
    /// own looked-up amount.
    /// </summary>
    public static bool TryDecodeUInt32Reversed(IList<byte> buffer,
                                               int offset,
                                               out uint value)
    {
        value = (uint)NumericReader.ReadInt32(652);
        if (BufferLength.Get(buffer) < offset +
                       NumericReader.ReadInt32(656)) {
            return NumericReader.ReadInt32(660) != 0;
        }

        value = ByteReader.Read(buffer,
                                offset);
        value = value +
                ((uint)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(664)) <<
                 NumericReader.ReadInt32(668));
        value = value +
                ((uint)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(672)) <<
                 NumericReader.ReadInt32(676));
        value = value +
                ((uint)ByteReader.Read(buffer,
                                       offset +
                                       NumericReader.ReadInt32(680)) <<
                 NumericReader.ReadInt32(684));
        return NumericReader.ReadInt32(688) != 0;
    }

    /// <summary>
    /// Eight bytes with the byte at offset unshifted; each byte is widened to ulong before its
    /// shift.
    /// </summary>
    public static bool TryDecodeUInt64Reversed(IList<byte> buffer,
                                               int offset,
                                               out ulong value)
    {
        value = (ulong)NumericReader.ReadInt32(692);
        if (BufferLength.Get(buffer) < offset +
                       NumericReader.ReadInt32(696)) {
            return NumericReader.ReadInt32(700) != 0;
        }

        value = ByteReader.Read(buffer,
                                offset);
        value = value +
                ((ulong)ByteReader.Read(buffer,
                                        offset +
                                        NumericReader.ReadInt32(704)) <<
                 NumericReader.ReadInt32(708));
        value = value +
                ((ulong)ByteReader.Read(buffer,
                                        offset +
                                        NumericReader.ReadInt32(712)) <<
                 NumericReader.ReadInt32(716));
        value = value +
                ((ulong)ByteReader.Read(buffer,
                                        offset +
                                        NumericReader.ReadInt32(720)) <<
                 NumericReader.ReadInt32(724));
        value = value +
                ((ulong)ByteReader.Read(buffer,
                                        offset +
                                        NumericReader.ReadInt32(728)) <<
                 NumericReader.ReadInt32(732));
        value = value +
                ((ulong)ByteReader.Read(buffer,
                                        offset +
                                        NumericReader.ReadInt32(736)) <<
                 NumericReader.ReadInt32(740));
        value = value +
                ((ulong)ByteReader.Read(buffer,
                                        offset +
                                        NumericReader.ReadInt32(744)) <<
                 NumericReader.ReadInt32(748));
        value = value +
                ((ulong)ByteReader.Read(buffer,
                                        offset +
                                        NumericReader.ReadInt32(752)) <<
                 NumericReader.ReadInt32(756));
        return NumericReader.ReadInt32(760) != 0;
    }

    /// <summary>
    /// Collects bytes from offset as chars until a zero byte or maxLength, whichever comes first.
    /// It reports a terminator, an exception and running out of bytes through three separate
    /// looked-up flags.
    /// </summary>
    public static bool TryDecodeString(IList<byte> buffer,
                                       int offset,
                                       int maxLength, out int bytesRead,
                                       out string value)
    {
        // Starts empty so the out string is assigned on every return path, including the exception
        // path.
        value = "";
        // Clamps the length to the bytes left. For example, with a buffer of length 10, offset 7
        // and maxLength 5, the limit becomes 3. If offset is past the end, the limit is negative
        // and the loop does not run.
        if (maxLength > BufferLength.Get(buffer) -
                       offset) {
            maxLength = BufferLength.Get(buffer) -
                        offset;
        }

        bytesRead = NumericReader.ReadInt32(764);
        // bytesRead starts at a looked-up value and doubles as the index relative to offset.
        while (bytesRead < maxLength) {
            try {
                if (ByteReader.Read(buffer, offset +
                                            bytesRead) != 0) {
                    // Each nonzero byte becomes the char with the same code and is appended, so
                    // one byte equals one char and no multi-byte text encoding is applied.
                    value = InstanceHolder4.Concat(value, (char)ByteReader.Read(buffer, offset +
                                                                                        bytesRead));
                } else {
                    // On the zero byte, bytesRead is advanced by a looked-up amount before
                    // returning, so the count can include the terminator.
                    bytesRead = bytesRead + NumericReader.ReadInt32(768);
                    return NumericReader.ReadInt32(772) != 0;
                }
            } catch (Exception) {
                // If reading or concatenating throws, value keeps the characters collected so far
                // and a separate looked-up flag is returned.
                return NumericReader.ReadInt32(776) != 0;
            }

            bytesRead = bytesRead + NumericReader.ReadInt32(780);
        }

        // Reached when the limit is hit without a zero byte; value then holds every byte up to the
        // limit.
        return NumericReader.ReadInt32(784) != 0;
    }

// STATIC WRITE METHODS:
    public static bool TryEncodeByte(IList<byte> buffer,
                                     int offset,
                                     uint value)
    {
        // The bounds check comes before any write, so a buffer that is too short is left
        // unmodified.
        if (offset + NumericReader.ReadInt32(788) > BufferLength.Get(buffer)) {
            return NumericReader.ReadInt32(792) != 0;
        }

        // Only value masked by a looked-up mask is stored; the cast to byte then keeps its low
        // eight bits.
        ArrayWriter.Write(buffer, offset,
                          (byte)(value &
                                 NumericReader.ReadInt32(796)));
        return NumericReader.ReadInt32(800) != 0;
    }

    public static bool TryEncodeUInt16(IList<byte> buffer,
                                       int offset,
                                       uint value)
    {
        // Checks the full two-byte span first, so neither byte is written when the second would
        // overrun.
        if (offset + NumericReader.ReadInt32(804) > BufferLength.Get(buffer)) {
            return NumericReader.ReadInt32(808) != 0;
        }

        // The masked low byte goes at offset and the shifted, masked byte at offset plus a delta.
        ArrayWriter.Write(buffer, offset,
                          (byte)(value &
                                 NumericReader.ReadInt32(812)));
        ArrayWriter.Write(buffer, offset +
                        NumericReader.ReadInt32(816), (byte)((value >>
                                                              NumericReader.ReadInt32(820)) & NumericReader.ReadInt32(824)));
        return NumericReader.ReadInt32(828) != 0;
    }

    public static bool TryEncodeUInt32(IList<byte> buffer,
                                       int offset,
                                       uint value)
    {
        // Checks the full four-byte span before writing anything.
        if (offset + NumericReader.ReadInt32(832) > BufferLength.Get(buffer)) {
            return NumericReader.ReadInt32(836) != 0;
        }


        // Writes four bytes with the unshifted masked value at offset and the progressively
        // shifted parts at the looked-up deltas.
        ArrayWriter.Write(buffer, offset,
                          (byte)(value &
                                 NumericReader.ReadInt32(840)));
        ArrayWriter.Write(buffer, offset +
                        NumericReader.ReadInt32(844), (byte)((value >>
                                                              NumericReader.ReadInt32(848)) & NumericReader.ReadInt32(852)));
        ArrayWriter.Write(buffer, offset +
                        NumericReader.ReadInt32(856), (byte)((value >>
                                                              NumericReader.ReadInt32(860)) & NumericReader.ReadInt32(864)));
        ArrayWriter.Write(buffer, offset +
                        NumericReader.ReadInt32(868), (byte)((value >>
                                                              NumericReader.ReadInt32(872)) & NumericReader.ReadInt32(876)));
        return NumericReader.ReadInt32(880) != 0;
    }


    /// <summary>
    /// Casting int to uint keeps the two's-complement bits in an unchecked context. For example, -2
    /// becomes 4294967294 before masking.
    /// </summary>
    public static bool TryEncodeByteFromInt(IList<byte> buffer,
                                            int offset,
                                            int value)
    {
        return TryEncodeByte(buffer, offset,
                             (uint)value);
    }

    /// <summary>
    /// Signed 16-bit write that reuses the unsigned encoder. Negative inputs produce the same bytes
    /// as their uint bit pattern.
    /// </summary>
    public static bool TryEncodeInt16FromInt(IList<byte> buffer,
                                             int offset,
                                             int value)
    {
        return TryEncodeUInt16(buffer, offset,
                               (uint)value);
    }

    /// <summary>
    /// Signed 32-bit write that reuses the unsigned encoder through the same uint reinterpretation.
    /// </summary>
    public static bool TryEncodeInt32FromInt(IList<byte> buffer,
                                             int offset,
                                             int value)
    {
        return TryEncodeUInt32(buffer, offset,
                               (uint)value);
    }


    /// <summary>
    /// Forwarder kept so both branches of TryWriteByteUnsigned call a distinct name; the bytes
    /// written are identical.
    /// </summary>
    public static bool TryEncodeByteCopy(IList<byte> buffer, int offset,
                                         uint value)
    {
        return TryEncodeByte(buffer, offset, value);
    }

    public static bool TryEncodeUInt16Reversed(IList<byte> buffer, int offset,
                                               uint value)
    {
        // Writes nothing when the two-byte span would exceed the buffer.
        if (offset + NumericReader.ReadInt32(884) > BufferLength.Get(buffer)) {
            return NumericReader.ReadInt32(888) != 0;
        }

        // Mirrors TryEncodeUInt16: the unshifted low byte goes at offset plus a delta and the
        // shifted byte at offset.
        ArrayWriter.Write(buffer, offset +
                        NumericReader.ReadInt32(892), (byte)(value &
                                                             NumericReader.ReadInt32(896)));
        ArrayWriter.Write(buffer, offset,
                          (byte)((value >>
                                  NumericReader.ReadInt32(900)) & NumericReader.ReadInt32(904)));
        return NumericReader.ReadInt32(908) != 0;
    }

    public static bool TryEncodeUInt32Reversed(IList<byte> buffer,
                                               int offset,
                                               uint value)
    {
        // Writes nothing when the four-byte span would exceed the buffer.
        if (offset + NumericReader.ReadInt32(912) > BufferLength.Get(buffer)) {
            return NumericReader.ReadInt32(916) != 0;
        }

        // Mirrors TryEncodeUInt32: the unshifted low part goes at a delta and the most-shifted
        // part goes at offset.
        ArrayWriter.Write(buffer, offset +
                        NumericReader.ReadInt32(920), (byte)(value &
                                                             NumericReader.ReadInt32(924)));
        ArrayWriter.Write(buffer, offset +
                        NumericReader.ReadInt32(928), (byte)((value >>
                                                              NumericReader.ReadInt32(932)) & NumericReader.ReadInt32(936)));
        ArrayWriter.Write(buffer, offset +
                        NumericReader.ReadInt32(940), (byte)((value >>
                                                              NumericReader.ReadInt32(944)) & NumericReader.ReadInt32(948)));
        ArrayWriter.Write(buffer, offset,
                          (byte)((value >>
                                  NumericReader.ReadInt32(952)) & NumericReader.ReadInt32(956)));
        return NumericReader.ReadInt32(960) != 0;
    }


    /// <summary>
    /// Reaches TryEncodeByte through TryEncodeByteCopy after the same int-to-uint reinterpretation.
    /// </summary>
    public static bool TryEncodeByteFromIntCopy(IList<byte> buffer,
                                                int offset,
                                                int value)
    {
        return TryEncodeByteCopy(buffer, offset,
                                 (uint)value);
    }

    /// <summary>
    /// Signed entry to the Reversed 16-bit encoder using the uint bit pattern of value.
    /// </summary>
    public static bool TryEncodeUInt16ReversedFromInt(IList<byte> buffer,
                                                      int offset,
                                                      int value)
    {
        return TryEncodeUInt16Reversed(buffer, offset,
                                       (uint)value);
    }

    /// <summary>
    /// Signed entry to the Reversed 32-bit encoder using the uint bit pattern of value.
    /// </summary>
    public static bool TryEncodeUInt32ReversedFromInt(IList<byte> buffer,
                                                      int offset,
                                                      int value)
    {
        return TryEncodeUInt32Reversed(buffer, offset,
                                       (uint)value);
    }

    /// <summary>
    /// Writes the low size bytes of value in either byte order, matching the layout read by
    /// TryDecodeSignedInteger. The only checks are size against a looked-up maximum and the end of
    /// the buffer.
    /// </summary>
    public static bool TryEncodeInteger(IList<byte> buffer,
                                        int size,
                                        int offset, bool littleEndian, long value)
    {
        // Both checks run before the first write, so a rejected call leaves the buffer unchanged.
        if ((size > NumericReader.ReadInt32(964)) || offset + size > BufferLength.Get(buffer)) {
            return NumericReader.ReadInt32(968) != 0;
        }

        if (littleEndian) {
            for (int index = NumericReader.ReadInt32(972);
                 index < size;
                 index += NumericReader.ReadInt32(988)) {
                // For little-endian, byte index is value shifted right by (index × step) & mask
                // and then masked, and it is stored at offset plus index.
                ArrayWriter.Write(buffer, offset +
                                index, (byte)(value >>
                                              (index * NumericReader.ReadInt32(976) &
                                               NumericReader.ReadInt32(980)) &
                                              NumericReader.ReadInt32(984)));
            }
        } else {
            for (int index = NumericReader.ReadInt32(992);
                 index < size;
                 index += NumericReader.ReadInt32(1012)) {
                // For big-endian, the same shifted bytes are stored from the far end of the field,
                // at offset plus size minus index minus a looked-up delta.
                ArrayWriter.Write(buffer, offset +
                                size - index -
                                NumericReader.ReadInt32(996), (byte)(value >>
                                                                     (index * NumericReader.ReadInt32(1000) &
                                                                      NumericReader.ReadInt32(1004)) &
                                                                     NumericReader.ReadInt32(1008)));
            }
        }

        return NumericReader.ReadInt32(1016) != 0;
    }
}
}
