/*
 * Implements a device session on top of ProtocolClient: each public operation builds a request
 * byte array, sends it through the inherited transport with Query or Execute, checks the result
 * code and usually a status byte, then parses the reply into caller-facing values. Every size,
 * offset, shift, mask and result flag comes from NumericReader.ReadInt32, so the wire layout is
 * defined by those values rather than by literals here. BitPositionsInReverseOrder, set once at
 * construction, chooses the byte placement used by the Auto read/write helpers, by ReadFieldValue
 * and by the block decoder. ResolveByte, TryDecompressBlocks, TryDecodeRecords and
 * TryExecuteCommand each run inside lock (this), and the per-key byte cache is touched only inside
 * ResolveByte.
 */
using System;
using System.Collections.Generic;

namespace Protocol
{
    /// <summary>
    /// Session type that reuses the inherited transport and timeout for every exchange and adds a
    /// per-key byte cache plus a byte-order flag that is assigned only in the constructors.
    /// </summary>
    public class CommSession : ProtocolClient
    {
        /// <summary>
        /// Holds results of ResolveByte per key. An entry is added only after the device answered
        /// with an accepted result code, so a key that failed or was asked while the transport was
        /// down is queried again on the next call. Accessed only inside lock (this).
        /// </summary>
        private Dictionary<int, byte> CachedEmiMessageAddinfo;
        /// <summary>
        /// Assigned only in the constructors. It decides which byte placement the Auto helpers use,
        /// and it is passed as the littleEndian argument of ReadValueBytes and WriteValueBytes
        /// during block decoding.
        /// </summary>
        private bool BitPositionsInReverseOrder;

        public CommSession(Transport transport, int loggerHierarchyLevel)
            : base(transport, loggerHierarchyLevel)
        {
            // The cache starts empty for every session and must exist before any ResolveByte call.
            this.CachedEmiMessageAddinfo = new Dictionary<int, byte>();

            // Each constructor reads the flag from a different NumericReader slot, so the
            // constructor chosen can change the byte order of the whole session.
            this.BitPositionsInReverseOrder = NumericReader.ReadInt32(5728) != 0;
        }

        public CommSession(Transport transport)
            : base(transport)
        {
            this.CachedEmiMessageAddinfo = new Dictionary<int, byte>();

            this.BitPositionsInReverseOrder = NumericReader.ReadInt32(5732) != 0;
        }

        /// <summary>
        /// Returns the status byte of the specified key, queried once from the device and cached afterwards.
        /// </summary>
        public byte ResolveByte(int key)
        {
            // The lock makes the cache check and the later Add one step, so two threads asking for
            // the same key cannot both reach Dictionary.Add, which throws on a duplicate key. It
            // also keeps this exchange from interleaving with the other locked methods on the same
            // transport.
            lock (this)
            {
                // Fallback byte, returned unchanged when the transport is not ready, when the
                // result code is not accepted, or when the reply is too short to hold the value.
                byte value = (byte)NumericReader.ReadInt32(3864);
                if (this.CachedEmiMessageAddinfo.ContainsKey(key))
                {
                    return this.CachedEmiMessageAddinfo[key];
                }
                // Returning here skips the cache, so the key is queried again once the transport
                // is ready.
                if (!IsTransportReady())
                {
                    return value;
                }
                ByteBlock request = new ByteBlock();
                ByteBlock response = new ByteBlock();
                // Fixed-size request whose length and three set bytes all come from NumericReader;
                // the key travels as the first argument of Query, not inside the data.
                request.Data = new byte[NumericReader.ReadInt32(3868)];
                request.Data[NumericReader.ReadInt32(3872)] = (byte)NumericReader.ReadInt32(3876);
                request.Data[NumericReader.ReadInt32(3880)] = (byte)NumericReader.ReadInt32(3884);
                request.Data[NumericReader.ReadInt32(3888)] = (byte)NumericReader.ReadInt32(3892);
                int result = transport.Query(key, request, response, NumericReader.ReadInt32(3896));
                // Two result codes count as success. Only then is a value cached; a success with a
                // null or short reply caches the fallback byte, and later calls return that byte
                // without asking the device again.
                if (result == NumericReader.ReadInt32(3900) || result == NumericReader.ReadInt32(3904))
                {
                    if (response.Data != null && response.Data.Length > NumericReader.ReadInt32(3908))
                    {
                        value = response.Data[NumericReader.ReadInt32(3912)];
                    }
                    this.CachedEmiMessageAddinfo.Add(key, value);
                }
                return value;
            }
        }

        /// <summary>
        /// Requests the data blocks of the specified ids and expands their run-length encoded content.
        /// </summary>
        public bool TryDecompressBlocks(int command, int source, int channel, int group, ushort padLength, IList<int> ids, out IList<int> sizes, out IList<IList<byte>> blocks)
        {
            // Both output lists are created before any check, so on every early return the caller
            // receives whatever blocks were decoded up to that point, possibly none.
            lock (this)
            {
                sizes = new List<int>();
                blocks = new List<IList<byte>>();
                if (!IsTransportReady())
                {
                    return NumericReader.ReadInt32(3916) != 0;
                }
                ByteBlock request = new ByteBlock();
                ByteBlock response = new ByteBlock();
                // The request is a fixed header plus a fixed-width slot per id, so its length
                // grows linearly with ids.Count; an empty ids list still sends the header.
                request.Data = new byte[NumericReader.ReadInt32(3920) * ids.Count + NumericReader.ReadInt32(3924)];
                request.Data[NumericReader.ReadInt32(3928)] = (byte)NumericReader.ReadInt32(3932);
                // Each argument is split into a shifted byte and a truncated byte written into its
                // own pair of header slots; command, source, channel, group, padLength and the
                // marker all follow this pattern, and the byte casts keep only the lowest eight
                // bits of each expression.
                request.Data[NumericReader.ReadInt32(3936)] = (byte)(command >> NumericReader.ReadInt32(3940));
                request.Data[NumericReader.ReadInt32(3944)] = (byte)command;
                request.Data[NumericReader.ReadInt32(3948)] = (byte)(source >> NumericReader.ReadInt32(3952));
                request.Data[NumericReader.ReadInt32(3956)] = (byte)source;
                request.Data[NumericReader.ReadInt32(3960)] = (byte)(channel >> NumericReader.ReadInt32(3964));
                request.Data[NumericReader.ReadInt32(3968)] = (byte)channel;
                request.Data[NumericReader.ReadInt32(3972)] = (byte)(group >> NumericReader.ReadInt32(3976));
                request.Data[NumericReader.ReadInt32(3980)] = (byte)group;
                request.Data[NumericReader.ReadInt32(3984)] = (byte)(padLength >> NumericReader.ReadInt32(3988));
                request.Data[NumericReader.ReadInt32(3992)] = (byte)padLength;
                ushort marker = (ushort)NumericReader.ReadInt32(3996);
                request.Data[NumericReader.ReadInt32(4000)] = (byte)(marker >> NumericReader.ReadInt32(4004));
                request.Data[NumericReader.ReadInt32(4008)] = (byte)marker;
                // Id i goes into slot i of the per-id stride that follows the header, shifted byte
                // first, then the truncated byte.
                for (int index = NumericReader.ReadInt32(4012); index < ids.Count; index += NumericReader.ReadInt32(4036))
                {
                    request.Data[NumericReader.ReadInt32(4016) * index + NumericReader.ReadInt32(4020)] = (byte)(ids[index] >> NumericReader.ReadInt32(4024));
                    request.Data[NumericReader.ReadInt32(4028) * index + NumericReader.ReadInt32(4032)] = (byte)ids[index];
                }
                // Sent with a command id from NumericReader and the inherited timeout;
                // CheckReturnCode and ValidateStatus then gate parsing on the transport result and
                // on one status byte of the reply.
                int result = transport.Query(NumericReader.ReadInt32(4040), request, response, timeout);
                if (!CheckReturnCode(result))
                {
                    return NumericReader.ReadInt32(4044) != 0;
                }
                // The length test comes first in the || so the status byte is indexed only when
                // the reply is long enough to contain it.
                if (response.Data.Length < NumericReader.ReadInt32(4048) || !ValidateStatus(response.Data[NumericReader.ReadInt32(4052)]))
                {
                    return NumericReader.ReadInt32(4056) != 0;
                }
                // The reply is a sequence of segments, each starting with two fields, a total
                // length and an element size; position walks from segment to segment until the
                // reply is consumed.
                int position = NumericReader.ReadInt32(4060);
                do
                {
                    int length, size;
                    // ok accumulates three checks: the length field, the size field, and whether
                    // the segment would run past the reply, compared against a flag from
                    // NumericReader. Any failure stops the whole decode, not just this segment.
                    bool ok = TryReadInt16(response.Data, position, out length);
                    ok &= TryReadInt16(response.Data, position + NumericReader.ReadInt32(4064), out size);
                    ok &= (response.Data.Length < position + length ? 1 : 0) == NumericReader.ReadInt32(4068);
                    if (!ok)
                    {
                        return NumericReader.ReadInt32(4072) != 0;
                    }
                    // position moves past the segment header and length is reduced by a fixed
                    // amount, so offset indexes the segment body from the new position.
                    position += NumericReader.ReadInt32(4076);
                    length -= NumericReader.ReadInt32(4080);
                    // One output block per segment; each code byte in the body selects how the
                    // bytes after it expand into this block.
                    List<byte> block = new List<byte>();
                    int offset = NumericReader.ReadInt32(4084);
                    while (offset < length)
                    {
                        // Codes are tested in this order: one exact value, then two lower-bound
                        // thresholds, then a mask test; a code matching none of them ends the
                        // decode with a log entry.
                        int code = response.Data[position + offset];
                        // Zero-terminated mode: this inner loop consumes every remaining byte of
                        // the segment body, so no further code in this segment is read after it.
                        if (code == NumericReader.ReadInt32(4088))
                        {
                            // filled counts the bytes appended since the last zero and decides how
                            // many filler bytes pad the current piece to its width.
                            int filled = NumericReader.ReadInt32(4092);
                            offset += NumericReader.ReadInt32(4096);
                            for (; offset < length; offset += NumericReader.ReadInt32(4144))
                            {
                                byte current = response.Data[position + offset];
                                // Special case at one fixed position and offset when the element
                                // size equals padLength: the zero byte pads the block up to
                                // padLength instead of up to size - padLength.
                                if (position == NumericReader.ReadInt32(4100) && offset == NumericReader.ReadInt32(4104) && current == 0 && size == padLength)
                                {
                                    for (int pad = filled; pad < padLength; pad += NumericReader.ReadInt32(4112))
                                    {
                                        block.Add((byte)NumericReader.ReadInt32(4108));
                                    }
                                    filled = NumericReader.ReadInt32(4116);
                                    // padLength is the method parameter, so reassigning it changes
                                    // how every later zero and every later segment pads, including
                                    // the size == padLength test above.
                                    padLength = (ushort)NumericReader.ReadInt32(4120);
                                }
                                else if (current != 0)
                                {
                                    // Nonzero bytes are copied through and counted toward the
                                    // current piece.
                                    block.Add(current);
                                    filled += NumericReader.ReadInt32(4124);
                                }
                                else
                                {
                                    // A zero ends a piece: filler bytes are appended until the
                                    // piece reaches size - padLength, then filled and padLength
                                    // are reset. If filled already meets or exceeds that width,
                                    // nothing is added.
                                    for (int pad = filled; pad < size - padLength; pad += NumericReader.ReadInt32(4132))
                                    {
                                        block.Add((byte)NumericReader.ReadInt32(4128));
                                    }
                                    filled = NumericReader.ReadInt32(4136);
                                    padLength = (ushort)NumericReader.ReadInt32(4140);
                                }
                            }
                        }
                        else if (code >= NumericReader.ReadInt32(4148))
                        {
                            // Repeat run: the masked low bits of the code plus a base give the
                            // count, and the single element of size bytes stored after the code
                            // byte is appended count times.
                            int count = (code & NumericReader.ReadInt32(4152)) + NumericReader.ReadInt32(4156);
                            // The stored element must end inside the reply; otherwise the count,
                            // the end index and the reply length are logged and the decode stops
                            // before anything is copied.
                            if (position + offset + size >= response.Data.Length)
                            {
                                object[] args = new object[NumericReader.ReadInt32(4160)];
                                args[NumericReader.ReadInt32(4164)] = count;
                                args[NumericReader.ReadInt32(4168)] = position + offset + size;
                                args[NumericReader.ReadInt32(4172)] = response.Data.Length;
                                ErrorLog.Write(string.Format(StringReader.ReadString(509), args));
                                return NumericReader.ReadInt32(4176) != 0;
                            }
                            // Example: with size 2 and count 3, the same two element bytes are
                            // appended three times, six bytes in all.
                            for (int repeat = NumericReader.ReadInt32(4180); repeat < count; repeat += NumericReader.ReadInt32(4196))
                            {
                                for (int item = NumericReader.ReadInt32(4184); item < size; item += NumericReader.ReadInt32(4192))
                                {
                                    block.Add(response.Data[position + offset + item + NumericReader.ReadInt32(4188)]);
                                }
                            }
                            // Only the code area and one stored element are consumed, since a
                            // repeated element is stored once.
                            offset += size + NumericReader.ReadInt32(4200);
                        }
                        else if (code >= NumericReader.ReadInt32(4204))
                        {
                            long start;
                            // Sequence run: a start value of size bytes is read after the code
                            // with the session byte order and a signed flag from NumericReader; a
                            // read failure logs source, channel and size and stops the decode.
                            ok = ReadValueBytes(response.Data, size, position + offset + NumericReader.ReadInt32(4208), this.BitPositionsInReverseOrder, NumericReader.ReadInt32(4212) != 0, out start);
                            if (!ok)
                            {
                                object[] args = new object[NumericReader.ReadInt32(4216)];
                                args[NumericReader.ReadInt32(4220)] = source;
                                args[NumericReader.ReadInt32(4224)] = channel;
                                args[NumericReader.ReadInt32(4228)] = size;
                                ErrorLog.Write(string.Format(StringReader.ReadString(624), args));
                                return NumericReader.ReadInt32(4232) != 0;
                            }
                            // The count comes from the masked low bits of the code as in the
                            // repeat run; the first value written is start minus count plus a
                            // fixed adjustment, and each later value adds a fixed step.
                            int count = (code & NumericReader.ReadInt32(4236)) + NumericReader.ReadInt32(4240);
                            long next = start - count + NumericReader.ReadInt32(4244);
                            int startIndex = block.Count;
                            // The block is first grown by count * size zero bytes because
                            // WriteValueBytes only overwrites existing slots and refuses to write
                            // past buffer.Count.
                            block.AddRange(new byte[count * size]);
                            for (int item = NumericReader.ReadInt32(4248); item < count; item += NumericReader.ReadInt32(4256))
                            {
                                // Item k lands at startIndex + k * size; for example count 4 and
                                // size 2 fill block offsets startIndex, +2, +4 and +6. When
                                // WriteValueBytes rejects the size, the reserved zero bytes stay
                                // in the block.
                                WriteValueBytes(block, size, startIndex + item * size, this.BitPositionsInReverseOrder, next);
                                next += NumericReader.ReadInt32(4252);
                            }
                            // As with the repeat run, only the code area and one encoded value are
                            // consumed from the reply.
                            offset += size + NumericReader.ReadInt32(4260);
                        }
                        else if ((code & NumericReader.ReadInt32(4264)) == 0)
                        {
                            // Literal run: count elements of size bytes are copied straight from
                            // the reply. The copy indexes the reply directly, so a reply shorter
                            // than the run raises IndexOutOfRangeException out of this method.
                            int count = (code & NumericReader.ReadInt32(4268)) + NumericReader.ReadInt32(4272);
                            for (int total = count * size, item = NumericReader.ReadInt32(4276); item < total; item += NumericReader.ReadInt32(4284))
                            {
                                block.Add(response.Data[position + offset + item + NumericReader.ReadInt32(4280)]);
                            }
                            offset += count * size + NumericReader.ReadInt32(4288);
                        }
                        else
                        {
                            // An unrecognized code is logged with its value, and the decode ends
                            // with the blocks collected so far left in the outputs.
                            object[] args = new object[NumericReader.ReadInt32(4292)];
                            args[NumericReader.ReadInt32(4296)] = code;
                            ErrorLog.Write(string.Format(StringReader.ReadString(790), args));
                            return NumericReader.ReadInt32(4300) != 0;
                        }
                    }
                    // sizes and blocks stay index-aligned: entry i of sizes is the element width
                    // used for block i.
                    sizes.Add(size);
                    blocks.Add(block);
                    // The do-while parses at least one segment; the next segment starts right
                    // after this body, and the loop ends once position reaches the reply length.
                    position += length;
                } while (position < response.Data.Length);
                return NumericReader.ReadInt32(4304) != 0;
            }
        }

        /// <summary>
        /// Writes the lowest size bytes of value into an existing region of buffer without growing
        /// it; a size above a fixed limit or a region ending past buffer.Count is rejected before
        /// anything is written.
        /// </summary>
        public static bool WriteValueBytes(IList<byte> buffer, int size, int offset, bool littleEndian, long value)
        {
            if (size > NumericReader.ReadInt32(4308) || offset + size > buffer.Count)
            {
                return NumericReader.ReadInt32(4312) != 0;
            }
            // In this branch byte index k receives value shifted by k times a fixed factor,
            // masked, so the least shifted part lands at offset.
            if (littleEndian)
            {
                for (int index = NumericReader.ReadInt32(4316); index < size; index += NumericReader.ReadInt32(4332))
                {
                    buffer[offset + index] = (byte)(value >> (index * NumericReader.ReadInt32(4320) & NumericReader.ReadInt32(4324)) & NumericReader.ReadInt32(4328));
                }
            }
            else
            {
                for (int index = NumericReader.ReadInt32(4336); index < size; index += NumericReader.ReadInt32(4356))
                {
                    // Counting index from the far end of the region writes the same bytes as the
                    // branch above in mirrored order.
                    buffer[offset + size - index - NumericReader.ReadInt32(4340)] = (byte)(value >> (index * NumericReader.ReadInt32(4344) & NumericReader.ReadInt32(4348)) & NumericReader.ReadInt32(4352));
                }
            }
            return NumericReader.ReadInt32(4360) != 0;
        }

        /// <summary>
        /// Counterpart of WriteValueBytes: assembles size bytes into a ulong in the chosen order,
        /// then optionally sign-extends. value is preset so it is defined on the early return.
        /// </summary>
        public static bool ReadValueBytes(IList<byte> buffer, int size, int offset, bool littleEndian, bool signedValue, out long value)
        {
            value = NumericReader.ReadInt32(4364);
            // An offset below a minimum, a size outside the allowed range, or a region past
            // buffer.Count is rejected before any byte is read, so the loops below index only
            // inside the buffer.
            if (offset < NumericReader.ReadInt32(4368) || size < NumericReader.ReadInt32(4372) || size > NumericReader.ReadInt32(4376) || buffer.Count < offset + size)
            {
                return NumericReader.ReadInt32(4380) != 0;
            }
            ulong result = (ulong)NumericReader.ReadInt32(4384);
            if (littleEndian)
            {
                for (int index = NumericReader.ReadInt32(4388); index < size; index += NumericReader.ReadInt32(4400))
                {
                    // Each byte is widened to ulong before shifting so the shift is done in 64
                    // bits and does not wrap within int.
                    result |= (ulong)buffer[offset + index] << (index * NumericReader.ReadInt32(4392) & NumericReader.ReadInt32(4396));
                }
            }
            else
            {
                for (int index = NumericReader.ReadInt32(4404); index < size; index += NumericReader.ReadInt32(4420))
                {
                    result |= (ulong)buffer[offset + size - index - NumericReader.ReadInt32(4408)] << (index * NumericReader.ReadInt32(4412) & NumericReader.ReadInt32(4416));
                }
            }
            // signBit masks the assembled result with a single bit whose position depends on size;
            // sign extension runs only when signedValue is true and that bit is set.
            long signBit = (long)result & NumericReader.ReadInt32(4424) << (NumericReader.ReadInt32(4428) * size - NumericReader.ReadInt32(4432) & NumericReader.ReadInt32(4436));
            if (signedValue && signBit != NumericReader.ReadInt32(4440))
            {
                // The loop starts at size, so it ORs a shifted constant into result for each
                // position from size up to a limit and leaves the positions below size untouched.
                for (int bit = size; bit < NumericReader.ReadInt32(4456); bit += NumericReader.ReadInt32(4452))
                {
                    result |= (ulong)NumericReader.ReadInt32(4444) << (bit & NumericReader.ReadInt32(4448));
                }
            }
            // The ulong-to-long cast keeps the bit pattern, so a sign-extended result reads as
            // negative.
            value = (long)result;
            return NumericReader.ReadInt32(4460) != 0;
        }

        public bool TryEncodeStrings(IList<string> names, out List<Record> records)
        {
            // Convenience overload: with both code lists null, every name is sent with the fixed
            // code bytes from NumericReader.
            return TryEncodeStrings(names, null, null, out records);
        }

        public bool TryEncodeStrings(IList<string> names, IList<int> firstCodes, IList<int> secondCodes, out List<Record> records)
        {
            // Sends names, each with two optional codes, and parses one record header per name
            // from the reply. Unlike TryDecodeRecords, this method takes no lock.
            int count = names.Count;
            records = new List<Record>();
            List<byte> payload = new List<byte>();
            ByteMessage request = new ByteMessage();
            ByteMessage response = new ByteMessage();
            // Header: three fixed bytes, then the name count as a shifted byte and a masked byte.
            payload.Add((byte)NumericReader.ReadInt32(4464));
            payload.Add((byte)NumericReader.ReadInt32(4468));
            payload.Add((byte)NumericReader.ReadInt32(4472));
            payload.Add((byte)(count >> NumericReader.ReadInt32(4476)));
            payload.Add((byte)(count & NumericReader.ReadInt32(4480)));
            for (int index = NumericReader.ReadInt32(4484); index < names.Count; index += NumericReader.ReadInt32(4540))
            {
                // A non-null code list is indexed by the name index, so it needs at least
                // names.Count entries or its indexer throws.
                if (firstCodes != null)
                {
                    payload.Add((byte)(firstCodes[index] >> NumericReader.ReadInt32(4488) & NumericReader.ReadInt32(4492)));
                    payload.Add((byte)(firstCodes[index] & NumericReader.ReadInt32(4496)));
                }
                else
                {
                    payload.Add((byte)NumericReader.ReadInt32(4500));
                    payload.Add((byte)NumericReader.ReadInt32(4504));
                }
                if (secondCodes != null)
                {
                    payload.Add((byte)(secondCodes[index] >> NumericReader.ReadInt32(4508) & NumericReader.ReadInt32(4512)));
                    payload.Add((byte)(secondCodes[index] & NumericReader.ReadInt32(4516)));
                }
                else
                {
                    payload.Add((byte)NumericReader.ReadInt32(4520));
                    payload.Add((byte)NumericReader.ReadInt32(4524));
                }
                string name = names[index];
                // Each char is cast to byte, keeping only its lowest eight bits, and a terminator
                // byte closes every name.
                for (int character = NumericReader.ReadInt32(4528); character < name.Length; character += NumericReader.ReadInt32(4532))
                {
                    payload.Add((byte)name[character]);
                }
                payload.Add((byte)NumericReader.ReadInt32(4536));
            }
            request.Data = payload.ToArray();
            request.Command = (byte)NumericReader.ReadInt32(4544);
            int result = transport.Query(NumericReader.ReadInt32(4548), request, response, timeout);
            if (result != NumericReader.ReadInt32(4552))
            {
                return NumericReader.ReadInt32(4556) != 0;
            }
            // A reply below the minimum length or with a nonzero status byte ends the call before
            // any record is parsed.
            if (response.Data.Length < NumericReader.ReadInt32(4560) + records.Count * NumericReader.ReadInt32(4564) || response.Data[NumericReader.ReadInt32(4568)] != 0)
            {
                return NumericReader.ReadInt32(4572) != 0;
            }
            // Exactly count headers are parsed at a fixed stride. Each record is added to the
            // output before its header is read, so on failure the last record in the list keeps
            // its default fields.
            int position = NumericReader.ReadInt32(4576);
            for (int index = NumericReader.ReadInt32(4580); index < count; index += NumericReader.ReadInt32(4592))
            {
                Record record = new Record();
                records.Add(record);
                if (TryReadRecordHeader(response.Data, position, record))
                {
                    position += NumericReader.ReadInt32(4584);
                }
                else
                {
                    return NumericReader.ReadInt32(4588) != 0;
                }
            }
            return NumericReader.ReadInt32(4596) != 0;
        }

        public bool TryDecodeRecords(IList<Record> records, out List<CommUtils.IECDataTypes> types, out List<byte[]> values)
        {
            // Sends record headers and reads back one typed value per record, under the instance
            // lock so the exchange does not interleave with the other locked calls.
            lock (this)
            {
                types = new List<CommUtils.IECDataTypes>();
                values = new List<byte[]>();
                int count = records.Count;
                // A record count at or below a fixed minimum returns at once with empty outputs
                // and sends nothing.
                if (count <= NumericReader.ReadInt32(4600))
                {
                    return NumericReader.ReadInt32(4604) != 0;
                }
                List<byte> payload = new List<byte>();
                ByteMessage request = new ByteMessage();
                ByteMessage response = new ByteMessage();
                // Nine fixed header bytes precede the records; each record then adds its id, type
                // and size through AppendRecord.
                payload.Add((byte)NumericReader.ReadInt32(4608));
                payload.Add((byte)NumericReader.ReadInt32(4612));
                payload.Add((byte)NumericReader.ReadInt32(4616));
                payload.Add((byte)NumericReader.ReadInt32(4620));
                payload.Add((byte)NumericReader.ReadInt32(4624));
                payload.Add((byte)NumericReader.ReadInt32(4628));
                payload.Add((byte)NumericReader.ReadInt32(4632));
                payload.Add((byte)NumericReader.ReadInt32(4636));
                payload.Add((byte)NumericReader.ReadInt32(4640));
                for (int index = NumericReader.ReadInt32(4644); index < records.Count; index += NumericReader.ReadInt32(4648))
                {
                    AppendRecord(payload, records[index]);
                }
                request.Data = payload.ToArray();
                request.Command = (byte)NumericReader.ReadInt32(4652);
                int result = transport.Query(NumericReader.ReadInt32(4656), request, response, timeout);
                if (result != NumericReader.ReadInt32(4660))
                {
                    return NumericReader.ReadInt32(4664) != 0;
                }
                byte[] data = response.Data;
                if (data.Length < NumericReader.ReadInt32(4668))
                {
                    return NumericReader.ReadInt32(4672) != 0;
                }
                // The length check above guarantees this status byte exists; any nonzero status
                // ends the call with empty outputs.
                if (data[NumericReader.ReadInt32(4676)] != 0)
                {
                    return NumericReader.ReadInt32(4680) != 0;
                }
                int position = NumericReader.ReadInt32(4684);
                // The reply holds one entry per requested record, in request order: a length
                // field, a type field, then length value bytes. Bytes after the last expected
                // entry are ignored.
                for (int index = NumericReader.ReadInt32(4688); index < records.Count; index += NumericReader.ReadInt32(4720))
                {
                    uint length, type;
                    if (!TryReadUInt16(data, position, out length))
                    {
                        return NumericReader.ReadInt32(4692) != 0;
                    }
                    if (!TryReadUInt16(data, position + NumericReader.ReadInt32(4696), out type))
                    {
                        return NumericReader.ReadInt32(4700) != 0;
                    }
                    position += NumericReader.ReadInt32(4704);
                    // position is widened to long for the sum, so a large uint length cannot wrap
                    // the comparison; a value running past the reply ends the call with the
                    // entries decoded so far.
                    if (data.Length < position + (long)length)
                    {
                        return NumericReader.ReadInt32(4708) != 0;
                    }
                    byte[] value = new byte[length];
                    for (int item = NumericReader.ReadInt32(4712); item < length; item += NumericReader.ReadInt32(4716))
                    {
                        value[item] = data[position + item];
                    }
                    // The raw type number is cast to IECDataTypes without a range check; C# keeps
                    // an unknown number as an unnamed enum value.
                    types.Add((CommUtils.IECDataTypes)type);
                    values.Add(value);
                    // The (int) cast stays within range because the check above bounded length by
                    // the reply length.
                    position += (int)length;
                }
                return NumericReader.ReadInt32(4724) != 0;
            }
        }

        public bool TryEncodeNames(IList<Record> records, IList<string> names)
        {
            // Sends a record header and a name for each pair; records and names must have equal
            // counts, otherwise nothing is sent.
            int count = records.Count;
            if (count != names.Count)
            {
                return NumericReader.ReadInt32(4728) != 0;
            }
            List<byte> payload = new List<byte>();
            ByteMessage request = new ByteMessage();
            ByteMessage response = new ByteMessage();
            // Seven fixed header bytes; unlike TryEncodeStrings, no count field is written, so the
            // entries follow the header as a plain sequence.
            payload.Add((byte)NumericReader.ReadInt32(4732));
            payload.Add((byte)NumericReader.ReadInt32(4736));
            payload.Add((byte)NumericReader.ReadInt32(4740));
            payload.Add((byte)NumericReader.ReadInt32(4744));
            payload.Add((byte)NumericReader.ReadInt32(4748));
            payload.Add((byte)NumericReader.ReadInt32(4752));
            payload.Add((byte)NumericReader.ReadInt32(4756));
            for (int index = NumericReader.ReadInt32(4760); index < count; index += NumericReader.ReadInt32(4776))
            {
                // Each entry is the record header, then the name bytes, then a terminator, so
                // records and names must line up pair by pair.
                AppendRecord(payload, records[index]);
                string name = names[index];
                for (int character = NumericReader.ReadInt32(4764); character < name.Length; character += NumericReader.ReadInt32(4768))
                {
                    payload.Add((byte)name[character]);
                }
                payload.Add((byte)NumericReader.ReadInt32(4772));
            }
            request.Data = payload.ToArray();
            request.Command = (byte)NumericReader.ReadInt32(4780);
            // Uses Execute rather than Query; only the result code and the status byte of the
            // reply are checked.
            int result = transport.Execute(NumericReader.ReadInt32(4784), request, response, timeout);
            if (result != NumericReader.ReadInt32(4788))
            {
                return NumericReader.ReadInt32(4792) != 0;
            }
            // The length test precedes the status read, so an empty reply ends the call without
            // throwing.
            if (response.Data.Length < NumericReader.ReadInt32(4796) || response.Data[NumericReader.ReadInt32(4800)] != 0)
            {
                return NumericReader.ReadInt32(4804) != 0;
            }
            return NumericReader.ReadInt32(4808) != 0;
        }

        public bool TryReadTypedValue(FieldType type, FieldCode code, int index, out int value)
        {
            // Reads one field through RequestField and decodes it according to code; value is
            // preset so it is defined on every early return.
            value = NumericReader.ReadInt32(4812);
            byte[] data;
            // The operation byte comes from NumericReader, and index is truncated to a byte inside
            // RequestField.
            bool ok = RequestField(type, code, (byte)NumericReader.ReadInt32(4816), index, out data);
            if (!ok)
            {
                return ok;
            }
            try
            {
                // Case labels are offsets from a base code value. Offsets 0 and 2 take one byte;
                // 1, 3, 4 and 5 add a shifted byte to another byte, and each of those groups reads
                // its own constants, so the byte positions can differ between them.
                switch ((int)code - NumericReader.ReadInt32(4820))
                {
                    case 0:
                    case 2:
                        value = data[NumericReader.ReadInt32(4824)];
                        break;
                    case 1:
                    case 3:
                        value = (data[NumericReader.ReadInt32(4828)] << NumericReader.ReadInt32(4832)) + data[NumericReader.ReadInt32(4836)];
                        break;
                    case 4:
                        value = (data[NumericReader.ReadInt32(4840)] << NumericReader.ReadInt32(4844)) + data[NumericReader.ReadInt32(4848)];
                        break;
                    case 5:
                        value = (data[NumericReader.ReadInt32(4852)] << NumericReader.ReadInt32(4856)) + data[NumericReader.ReadInt32(4860)];
                        break;
                    default:
                        // Codes outside the six handled offsets return without decoding, leaving
                        // value at its preset.
                        return NumericReader.ReadInt32(4864) != 0;
                }
            }
            catch
            {
                // The catch turns the IndexOutOfRangeException raised by a reply shorter than the
                // chosen case needs into the flag returned here.
                return NumericReader.ReadInt32(4868) != 0;
            }
            return NumericReader.ReadInt32(4872) != 0;
        }

        public bool TryReadBytes(FieldType type, FieldCode code, out byte[] value)
        {
            // Fetches a field with a fixed operation and index and strips a fixed number of
            // leading bytes from its data.
            value = null;
            byte[] data;
            bool ok = RequestField(type, code, (byte)NumericReader.ReadInt32(4876), NumericReader.ReadInt32(4880), out data);
            // When the request fails, or succeeds with data shorter than the minimum, ok is
            // returned as is and value stays null, so callers must check value as well as the
            // result.
            if (!ok || data.Length < NumericReader.ReadInt32(4884))
            {
                return ok;
            }
            value = new byte[data.Length - NumericReader.ReadInt32(4888)];
            for (int index = NumericReader.ReadInt32(4892); index < value.Length; index += NumericReader.ReadInt32(4900))
            {
                value[index] = data[index + NumericReader.ReadInt32(4896)];
            }
            return NumericReader.ReadInt32(4904) != 0;
        }

        public bool TryWriteValue(FieldType type, FieldCode code, int index, int value)
        {
            // Encodes value into a byte array shaped by code and sends it with SendField.
            byte[] data = null;
            // Offsets 0, 2 and 5 send one truncated byte; 1, 3 and 4 send a shifted byte and a
            // masked byte. Any other code returns without sending anything.
            switch ((int)code - NumericReader.ReadInt32(4908))
            {
                case 0:
                case 2:
                    data = new byte[NumericReader.ReadInt32(4912)];
                    data[NumericReader.ReadInt32(4916)] = (byte)value;
                    break;
                case 1:
                case 3:
                    data = new byte[NumericReader.ReadInt32(4920)];
                    data[NumericReader.ReadInt32(4924)] = (byte)(value >> NumericReader.ReadInt32(4928));
                    data[NumericReader.ReadInt32(4932)] = (byte)(value & NumericReader.ReadInt32(4936));
                    break;
                case 4:
                    data = new byte[NumericReader.ReadInt32(4940)];
                    data[NumericReader.ReadInt32(4944)] = (byte)(value >> NumericReader.ReadInt32(4948));
                    data[NumericReader.ReadInt32(4952)] = (byte)(value & NumericReader.ReadInt32(4956));
                    break;
                case 5:
                    data = new byte[NumericReader.ReadInt32(4960)];
                    data[NumericReader.ReadInt32(4964)] = (byte)value;
                    break;
                default:
                    return NumericReader.ReadInt32(4968) != 0;
            }
            return SendField(type, code, (byte)NumericReader.ReadInt32(4972), index, data);
        }

        public bool TryWriteBytes(FieldType type, FieldCode code, IList<byte> value)
        {
            // Sends the caller's bytes unchanged under the given type and code, with a fixed
            // operation and index.
            return SendField(type, code, (byte)NumericReader.ReadInt32(4976), NumericReader.ReadInt32(4980), value);
        }

        public bool TrySendHandshake()
        {
            // Sends a fixed two-byte request with Execute; only the transport result decides the
            // outcome, and the reply is never read.
            List<byte> payload = new List<byte>();
            ByteMessage request = new ByteMessage();
            ByteMessage response = new ByteMessage();
            payload.Add((byte)NumericReader.ReadInt32(4984));
            payload.Add((byte)NumericReader.ReadInt32(4988));
            request.Data = payload.ToArray();
            int result = transport.Execute(NumericReader.ReadInt32(4992), request, response, timeout);
            if (result != NumericReader.ReadInt32(4996))
            {
                return NumericReader.ReadInt32(5000) != 0;
            }
            return NumericReader.ReadInt32(5004) != 0;
        }

        public bool TryExecuteCommand(byte command, out List<byte> reply)
        {
            // Sends three fixed bytes followed by the command byte and copies the reply from a
            // fixed start index into reply, all under the instance lock.
            lock (this)
            {
                reply = new List<byte>();
                List<byte> payload = new List<byte>();
                ByteMessage request = new ByteMessage();
                ByteMessage response = new ByteMessage();
                payload.Add((byte)NumericReader.ReadInt32(5008));
                payload.Add((byte)NumericReader.ReadInt32(5012));
                payload.Add((byte)NumericReader.ReadInt32(5016));
                payload.Add(command);
                request.Data = payload.ToArray();
                int result = transport.Query(NumericReader.ReadInt32(5020), request, response, timeout);
                // Accepted when the result code matches and either the reply is shorter than the
                // status area or both status bytes are zero; the short-circuit keeps the status
                // bytes from being read on a short reply.
                bool accepted = result == NumericReader.ReadInt32(5024)
                    && (response.Data.Length < NumericReader.ReadInt32(5028)
                        || response.Data[NumericReader.ReadInt32(5032)] == 0 && response.Data[NumericReader.ReadInt32(5036)] == 0);
                if (!accepted)
                {
                    return NumericReader.ReadInt32(5040) != 0;
                }
                // A reply no longer than the start index leaves reply empty while the call still
                // counts as accepted.
                for (int index = NumericReader.ReadInt32(5044); index < response.Data.Length; index += NumericReader.ReadInt32(5048))
                {
                    reply.Add(response.Data[index]);
                }
                return NumericReader.ReadInt32(5052) != 0;
            }
        }

        public static bool TryReadRecordHeader(IList<byte> buffer, int offset, Record record)
        {
            // Parses three two-byte fields into record.Id, Type and Size, each with the first byte
            // of its pair shifted left. The record is filled in place and left untouched when the
            // buffer is too short.
            if (buffer.Count < offset + NumericReader.ReadInt32(5056))
            {
                return NumericReader.ReadInt32(5060) != 0;
            }
            record.Id = (buffer[offset] << NumericReader.ReadInt32(5064)) + buffer[offset + NumericReader.ReadInt32(5068)];
            record.Type = (buffer[offset + NumericReader.ReadInt32(5072)] << NumericReader.ReadInt32(5076)) + buffer[offset + NumericReader.ReadInt32(5080)];
            record.Size = (buffer[offset + NumericReader.ReadInt32(5084)] << NumericReader.ReadInt32(5088)) + buffer[offset + NumericReader.ReadInt32(5092)];
            return NumericReader.ReadInt32(5096) != 0;
        }

        public static bool TryReadSignedInt16(IList<byte> buffer, int offset, out int value)
        {
            // Reads only the byte at offset: it is shifted left, narrowed to short so its top bit
            // becomes the sign, then shifted right arithmetically, which carries the sign into
            // value.
            value = NumericReader.ReadInt32(5100);
            if (buffer.Count < offset + NumericReader.ReadInt32(5104))
            {
                return NumericReader.ReadInt32(5108) != 0;
            }
            value = (short)(buffer[offset] << NumericReader.ReadInt32(5112));
            value = value >> NumericReader.ReadInt32(5116);
            return NumericReader.ReadInt32(5120) != 0;
        }

        public static bool TryReadInt16(IList<byte> buffer, int offset, out int value)
        {
            // Unsigned two-byte read: the byte at offset is shifted left and added to another
            // byte, so the result is never negative; TryReadInt16Auto narrows it to short
            // afterwards.
            value = NumericReader.ReadInt32(5124);
            if (buffer.Count < offset + NumericReader.ReadInt32(5128))
            {
                return NumericReader.ReadInt32(5132) != 0;
            }
            value = buffer[offset + NumericReader.ReadInt32(5136)];
            value += buffer[offset] << NumericReader.ReadInt32(5140);
            return NumericReader.ReadInt32(5144) != 0;
        }

        public static bool TryReadInt32(IList<byte> buffer, int offset, out int value)
        {
            // Four-byte counterpart of TryReadInt16: every byte is added at its own shift, with
            // the byte at offset taking the shift read last.
            value = NumericReader.ReadInt32(5148);
            if (buffer.Count < offset + NumericReader.ReadInt32(5152))
            {
                return NumericReader.ReadInt32(5156) != 0;
            }
            value = buffer[offset + NumericReader.ReadInt32(5160)];
            value += buffer[offset + NumericReader.ReadInt32(5164)] << NumericReader.ReadInt32(5168);
            value += buffer[offset + NumericReader.ReadInt32(5172)] << NumericReader.ReadInt32(5176);
            value += buffer[offset] << NumericReader.ReadInt32(5180);
            return NumericReader.ReadInt32(5184) != 0;
        }

        public static bool TryReadUInt8(IList<byte> buffer, int offset, out uint value)
        {
            // Reads the single byte at offset after a length check; value is preset so it is
            // defined on the early return.
            value = (uint)NumericReader.ReadInt32(5188);
            if (buffer.Count < offset + NumericReader.ReadInt32(5192))
            {
                return NumericReader.ReadInt32(5196) != 0;
            }
            value = buffer[offset];
            return NumericReader.ReadInt32(5200) != 0;
        }

        public static bool TryReadUInt16(IList<byte> buffer, int offset, out uint value)
        {
            // Unsigned counterpart of TryReadInt16 with the same byte placement; TryDecodeRecords
            // uses it for its length and type fields.
            value = (uint)NumericReader.ReadInt32(5204);
            if (buffer.Count < offset + NumericReader.ReadInt32(5208))
            {
                return NumericReader.ReadInt32(5212) != 0;
            }
            value = buffer[offset + NumericReader.ReadInt32(5216)];
            value += (uint)buffer[offset] << NumericReader.ReadInt32(5220);
            return NumericReader.ReadInt32(5224) != 0;
        }

        public static bool TryReadUInt32(IList<byte> buffer, int offset, out uint value)
        {
            // Unsigned counterpart of TryReadInt32 with the same byte placement; shifting uint
            // values keeps a high byte from making the result negative.
            value = (uint)NumericReader.ReadInt32(5228);
            if (buffer.Count < offset + NumericReader.ReadInt32(5232))
            {
                return NumericReader.ReadInt32(5236) != 0;
            }
            value = buffer[offset + NumericReader.ReadInt32(5240)];
            value += (uint)buffer[offset + NumericReader.ReadInt32(5244)] << NumericReader.ReadInt32(5248);
            value += (uint)buffer[offset + NumericReader.ReadInt32(5252)] << NumericReader.ReadInt32(5256);
            value += (uint)buffer[offset] << NumericReader.ReadInt32(5260);
            return NumericReader.ReadInt32(5264) != 0;
        }

        public static bool TryReadSignedInt16Plain(IList<byte> buffer, int offset, out int value)
        {
            // Delegates straight to TryReadSignedInt16, so both branches of TryReadSignedInt16Auto
            // read the same way.
            return TryReadSignedInt16(buffer, offset, out value);
        }

        public static bool TryReadInt16LittleEndian(IList<byte> buffer, int offset, out int value)
        {
            // Mirror of TryReadInt16: the byte at offset is the unshifted part and the following
            // byte is shifted; the short cast then makes the result signed.
            value = NumericReader.ReadInt32(5268);
            if (buffer.Count < offset + NumericReader.ReadInt32(5272))
            {
                return NumericReader.ReadInt32(5276) != 0;
            }
            value = buffer[offset];
            value += buffer[offset + NumericReader.ReadInt32(5280)] << NumericReader.ReadInt32(5284);
            value = (short)value;
            return NumericReader.ReadInt32(5288) != 0;
        }

        public static bool TryReadInt32LittleEndian(IList<byte> buffer, int offset, out int value)
        {
            // Mirror of TryReadInt32: the byte at offset is the unshifted part and the later bytes
            // carry the shifts.
            value = NumericReader.ReadInt32(5292);
            if (buffer.Count < offset + NumericReader.ReadInt32(5296))
            {
                return NumericReader.ReadInt32(5300) != 0;
            }
            value = buffer[offset];
            value += buffer[offset + NumericReader.ReadInt32(5304)] << NumericReader.ReadInt32(5308);
            value += buffer[offset + NumericReader.ReadInt32(5312)] << NumericReader.ReadInt32(5316);
            value += buffer[offset + NumericReader.ReadInt32(5320)] << NumericReader.ReadInt32(5324);
            return NumericReader.ReadInt32(5328) != 0;
        }

        public static bool TryReadUInt8Plain(IList<byte> buffer, int offset, out uint value)
        {
            // Delegates to TryReadUInt8, so both branches of TryReadUInt8Auto read the same single
            // byte.
            return TryReadUInt8(buffer, offset, out value);
        }

        public static bool TryReadUInt16LittleEndian(IList<byte> buffer, int offset, out uint value)
        {
            // Mirror of TryReadUInt16, with the byte at offset as the unshifted part.
            value = (uint)NumericReader.ReadInt32(5332);
            if (buffer.Count < offset + NumericReader.ReadInt32(5336))
            {
                return NumericReader.ReadInt32(5340) != 0;
            }
            value = buffer[offset];
            value += (uint)buffer[offset + NumericReader.ReadInt32(5344)] << NumericReader.ReadInt32(5348);
            return NumericReader.ReadInt32(5352) != 0;
        }

        public static bool TryReadUInt32LittleEndian(IList<byte> buffer, int offset, out uint value)
        {
            // Mirror of TryReadUInt32, with the byte at offset as the unshifted part and the later
            // bytes shifted.
            value = (uint)NumericReader.ReadInt32(5356);
            if (buffer.Count < offset + NumericReader.ReadInt32(5360))
            {
                return NumericReader.ReadInt32(5364) != 0;
            }
            value = buffer[offset];
            value += (uint)buffer[offset + NumericReader.ReadInt32(5368)] << NumericReader.ReadInt32(5372);
            value += (uint)buffer[offset + NumericReader.ReadInt32(5376)] << NumericReader.ReadInt32(5380);
            value += (uint)buffer[offset + NumericReader.ReadInt32(5384)] << NumericReader.ReadInt32(5388);
            return NumericReader.ReadInt32(5392) != 0;
        }

        /// <summary>
        /// Reads a zero-terminated string of at most the specified length.
        /// </summary>
        public static bool TryReadString(IList<byte> buffer, int offset, int length, out int consumed, out string value)
        {
            // length is clamped to the bytes left after offset, so an oversized length stops at
            // the buffer end; a negative offset instead makes the indexer throw, and the catch
            // turns that into a flag.
            value = "";
            if (length > buffer.Count - offset)
            {
                length = buffer.Count - offset;
            }
            consumed = NumericReader.ReadInt32(5396);
            while (consumed < length)
            {
                try
                {
                    // Each byte becomes one char with the same code; reading stops at the first
                    // zero byte, which is counted in consumed but not added to value.
                    if (buffer[offset + consumed] != 0)
                    {
                        value += (char)buffer[offset + consumed];
                    }
                    else
                    {
                        consumed = consumed + NumericReader.ReadInt32(5400);
                        return NumericReader.ReadInt32(5404) != 0;
                    }
                }
                catch (Exception)
                {
                    return NumericReader.ReadInt32(5408) != 0;
                }
                consumed = consumed + NumericReader.ReadInt32(5412);
            }
            // Reached when no zero byte appeared within length; consumed then equals length, value
            // holds every byte read, and the flag comes from a different slot than the terminator
            // return.
            return NumericReader.ReadInt32(5416) != 0;
        }

        public static bool TryWriteUInt8(IList<byte> buffer, int offset, uint value)
        {
            // Writes the masked value at offset only if that slot exists inside buffer; none of
            // these writers grow the buffer.
            if (offset + NumericReader.ReadInt32(5420) > buffer.Count)
            {
                return NumericReader.ReadInt32(5424) != 0;
            }
            buffer[offset] = (byte)(value & NumericReader.ReadInt32(5428));
            return NumericReader.ReadInt32(5432) != 0;
        }

        public static bool TryWriteUInt16(IList<byte> buffer, int offset, uint value)
        {
            // Two-byte write: the masked value goes to offset and the shifted value to the
            // following slot, the placement TryReadUInt16LittleEndian reads back.
            if (offset + NumericReader.ReadInt32(5436) > buffer.Count)
            {
                return NumericReader.ReadInt32(5440) != 0;
            }
            buffer[offset] = (byte)(value & NumericReader.ReadInt32(5444));
            buffer[offset + NumericReader.ReadInt32(5448)] = (byte)(value >> NumericReader.ReadInt32(5452) & NumericReader.ReadInt32(5456));
            return NumericReader.ReadInt32(5460) != 0;
        }

        public static bool TryWriteUInt32(IList<byte> buffer, int offset, uint value)
        {
            // Four-byte form of TryWriteUInt16: the unshifted part goes to offset and shifted
            // parts to later slots, matching TryReadUInt32LittleEndian.
            if (offset + NumericReader.ReadInt32(5464) > buffer.Count)
            {
                return NumericReader.ReadInt32(5468) != 0;
            }
            buffer[offset] = (byte)(value & NumericReader.ReadInt32(5472));
            buffer[offset + NumericReader.ReadInt32(5476)] = (byte)(value >> NumericReader.ReadInt32(5480) & NumericReader.ReadInt32(5484));
            buffer[offset + NumericReader.ReadInt32(5488)] = (byte)(value >> NumericReader.ReadInt32(5492) & NumericReader.ReadInt32(5496));
            buffer[offset + NumericReader.ReadInt32(5500)] = (byte)(value >> NumericReader.ReadInt32(5504) & NumericReader.ReadInt32(5508));
            return NumericReader.ReadInt32(5512) != 0;
        }

        public static bool TryWriteInt8Plain(IList<byte> buffer, int offset, int value)
        {
            // The int-to-uint cast keeps the bit pattern, so negative values are written as their
            // two's complement bytes; the other int overloads below rely on the same cast.
            return TryWriteUInt8(buffer, offset, (uint)value);
        }

        public static bool TryWriteInt16Plain(IList<byte> buffer, int offset, int value)
        {
            return TryWriteUInt16(buffer, offset, (uint)value);
        }

        public static bool TryWriteInt32Plain(IList<byte> buffer, int offset, int value)
        {
            return TryWriteUInt32(buffer, offset, (uint)value);
        }

        public static bool TryWriteUInt8Plain(IList<byte> buffer, int offset, uint value)
        {
            return TryWriteUInt8(buffer, offset, value);
        }

        public static bool TryWriteUInt16LittleEndian(IList<byte> buffer, int offset, uint value)
        {
            // Mirror of TryWriteUInt16: the masked value goes to the following slot and the
            // shifted value to offset, the placement TryReadUInt16 reads back.
            if (offset + NumericReader.ReadInt32(5516) > buffer.Count)
            {
                return NumericReader.ReadInt32(5520) != 0;
            }
            buffer[offset + NumericReader.ReadInt32(5524)] = (byte)(value & NumericReader.ReadInt32(5528));
            buffer[offset] = (byte)(value >> NumericReader.ReadInt32(5532) & NumericReader.ReadInt32(5536));
            return NumericReader.ReadInt32(5540) != 0;
        }

        public static bool TryWriteUInt32LittleEndian(IList<byte> buffer, int offset, uint value)
        {
            // Mirror of TryWriteUInt32, with the most shifted part at offset, the placement
            // TryReadUInt32 reads back.
            if (offset + NumericReader.ReadInt32(5544) > buffer.Count)
            {
                return NumericReader.ReadInt32(5548) != 0;
            }
            buffer[offset + NumericReader.ReadInt32(5552)] = (byte)(value & NumericReader.ReadInt32(5556));
            buffer[offset + NumericReader.ReadInt32(5560)] = (byte)(value >> NumericReader.ReadInt32(5564) & NumericReader.ReadInt32(5568));
            buffer[offset + NumericReader.ReadInt32(5572)] = (byte)(value >> NumericReader.ReadInt32(5576) & NumericReader.ReadInt32(5580));
            buffer[offset] = (byte)(value >> NumericReader.ReadInt32(5584) & NumericReader.ReadInt32(5588));
            return NumericReader.ReadInt32(5592) != 0;
        }

        public static bool TryWriteUInt8Alias(IList<byte> buffer, int offset, int value)
        {
            // Goes through TryWriteUInt8Plain to TryWriteUInt8, so every one-byte writer ends in
            // the same code.
            return TryWriteUInt8Plain(buffer, offset, (uint)value);
        }

        public static bool TryWriteInt16LittleEndianPlain(IList<byte> buffer, int offset, int value)
        {
            return TryWriteUInt16LittleEndian(buffer, offset, (uint)value);
        }

        public static bool TryWriteInt32LittleEndianPlain(IList<byte> buffer, int offset, int value)
        {
            return TryWriteUInt32LittleEndian(buffer, offset, (uint)value);
        }

        public bool TryReadSignedInt16Auto(IList<byte> buffer, int offset, out int value)
        {
            // Picks a reader by BitPositionsInReverseOrder; both branches here end in
            // TryReadSignedInt16.
            if (this.BitPositionsInReverseOrder)
            {
                return TryReadSignedInt16Plain(buffer, offset, out value);
            }
            return TryReadSignedInt16(buffer, offset, out value);
        }

        public bool TryReadInt16Auto(IList<byte> buffer, int offset, out int value)
        {
            // With the flag set, the byte at offset is the unshifted part; otherwise it is the
            // shifted part, and the short cast after TryReadInt16 restores the sign.
            if (this.BitPositionsInReverseOrder)
            {
                return TryReadInt16LittleEndian(buffer, offset, out value);
            }
            bool ok = TryReadInt16(buffer, offset, out value);
            value = (short)value;
            return ok;
        }

        public bool TryReadInt32Auto(IList<byte> buffer, int offset, out int value)
        {
            // Flag set selects the reader with the byte at offset unshifted; otherwise the byte at
            // offset carries the shift.
            if (this.BitPositionsInReverseOrder)
            {
                return TryReadInt32LittleEndian(buffer, offset, out value);
            }
            return TryReadInt32(buffer, offset, out value);
        }

        public bool TryReadUInt8Auto(IList<byte> buffer, int offset, out uint value)
        {
            // Both branches end in TryReadUInt8, so the flag has no effect on one-byte reads.
            if (this.BitPositionsInReverseOrder)
            {
                return TryReadUInt8Plain(buffer, offset, out value);
            }
            return TryReadUInt8(buffer, offset, out value);
        }

        public bool TryReadUInt16Auto(IList<byte> buffer, int offset, out uint value)
        {
            // Same selection as TryReadInt16Auto but without the short cast, so the result stays
            // non-negative.
            if (this.BitPositionsInReverseOrder)
            {
                return TryReadUInt16LittleEndian(buffer, offset, out value);
            }
            return TryReadUInt16(buffer, offset, out value);
        }

        public bool TryReadUInt32Auto(IList<byte> buffer, int offset, out uint value)
        {
            // Same selection for four unsigned bytes.
            if (this.BitPositionsInReverseOrder)
            {
                return TryReadUInt32LittleEndian(buffer, offset, out value);
            }
            return TryReadUInt32(buffer, offset, out value);
        }

        /// <summary>
        /// Reads the value of the specified field type from the buffer and returns it as text.
        /// </summary>
        public bool ReadFieldValue(IList<byte> buffer, int offset, uint fieldType, out string value)
        {
            // ok starts from a NumericReader flag and keeps it for field types that no case
            // decodes.
            bool ok = NumericReader.ReadInt32(5596) != 0;
            uint unsignedValue = (uint)NumericReader.ReadInt32(5600);
            int signedValue = NumericReader.ReadInt32(5604);
            // Default text built from a stored string and the type number; it remains the result
            // for listed types that read nothing and for types outside the string range.
            value = StringReader.ReadString(1) + fieldType.ToString();
            int length, consumed;
            // Case labels are offsets from a base type number: 0, 5 and 16 read one byte, 1, 2, 3
            // and 9 signed values, 6, 7, 17 and 18 unsigned wider values, all through the Auto
            // readers so the session byte order applies.
            switch ((int)fieldType - NumericReader.ReadInt32(5608))
            {
                case 0:
                case 5:
                case 16:
                    ok = TryReadUInt8Auto(buffer, offset, out unsignedValue);
                    value = unsignedValue.ToString();
                    break;
                case 1:
                    ok = TryReadSignedInt16Auto(buffer, offset, out signedValue);
                    value = signedValue.ToString();
                    break;
                case 2:
                    ok = TryReadInt16Auto(buffer, offset, out signedValue);
                    value = signedValue.ToString();
                    break;
                case 3:
                case 9:
                    ok = TryReadInt32Auto(buffer, offset, out signedValue);
                    value = signedValue.ToString();
                    break;
                case 6:
                case 17:
                    ok = TryReadUInt16Auto(buffer, offset, out unsignedValue);
                    value = unsignedValue.ToString();
                    break;
                case 7:
                case 18:
                    ok = TryReadUInt32Auto(buffer, offset, out unsignedValue);
                    value = unsignedValue.ToString();
                    break;
                case 4:
                case 8:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 19:
                    break;
                default:
                    // Types in a range past the switch are fixed-length strings whose length is
                    // the type number minus a base; TryReadString stops earlier at a zero byte.
                    if (fieldType > (uint)NumericReader.ReadInt32(5612) && fieldType <= (uint)NumericReader.ReadInt32(5616))
                    {
                        length = (int)fieldType - NumericReader.ReadInt32(5620);
                        ok = TryReadString(buffer, offset, length, out consumed, out value);
                    }
                    break;
            }
            return ok;
        }

        public bool TryWriteInt8Auto(IList<byte> buffer, int offset, int value)
        {
            // Both branches end in TryWriteUInt8, so the flag makes no difference for one byte.
            if (this.BitPositionsInReverseOrder)
            {
                return TryWriteInt8Plain(buffer, offset, value);
            }
            return TryWriteUInt8Alias(buffer, offset, value);
        }

        public bool TryWriteInt16Auto(IList<byte> buffer, int offset, int value)
        {
            // With the flag set this writes the unshifted part at offset, the same placement
            // TryReadInt16Auto reads under the flag, so a value written and read back through one
            // session lands in matching positions, given equal offsets and shifts.
            if (this.BitPositionsInReverseOrder)
            {
                return TryWriteInt16Plain(buffer, offset, value);
            }
            return TryWriteInt16LittleEndianPlain(buffer, offset, value);
        }

        public bool TryWriteInt32Auto(IList<byte> buffer, int offset, int value)
        {
            // Same pairing as TryWriteInt16Auto: the placement chosen matches what
            // TryReadInt32Auto reads for the same flag value.
            if (this.BitPositionsInReverseOrder)
            {
                return TryWriteInt32Plain(buffer, offset, value);
            }
            return TryWriteInt32LittleEndianPlain(buffer, offset, value);
        }

        public bool TryWriteUInt8Auto(IList<byte> buffer, int offset, uint value)
        {
            // Both branches end in TryWriteUInt8.
            if (this.BitPositionsInReverseOrder)
            {
                return TryWriteUInt8(buffer, offset, value);
            }
            return TryWriteUInt8Plain(buffer, offset, value);
        }

        public bool TryWriteUInt16Auto(IList<byte> buffer, int offset, uint value)
        {
            // Flag set writes the unshifted part at offset, matching TryReadUInt16Auto under the
            // same flag.
            if (this.BitPositionsInReverseOrder)
            {
                return TryWriteUInt16(buffer, offset, value);
            }
            return TryWriteUInt16LittleEndian(buffer, offset, value);
        }

        public bool TryWriteUInt32Auto(IList<byte> buffer, int offset, uint value)
        {
            // Flag set writes the unshifted part at offset, matching TryReadUInt32Auto under the
            // same flag.
            if (this.BitPositionsInReverseOrder)
            {
                return TryWriteUInt32(buffer, offset, value);
            }
            return TryWriteUInt32LittleEndian(buffer, offset, value);
        }

        private bool RequestField(FieldType type, FieldCode code, byte operation, int index, out byte[] value)
        {
            // Shared read path: a four-byte header of type, code, operation and index, each
            // truncated to a byte, sent with Query. value stays null on every failure path.
            value = null;
            List<byte> payload = new List<byte>();
            ByteMessage request = new ByteMessage();
            ByteMessage response = new ByteMessage();
            payload.Add((byte)type);
            payload.Add((byte)code);
            payload.Add(operation);
            payload.Add((byte)index);
            request.Data = payload.ToArray();
            int result = transport.Query(NumericReader.ReadInt32(5624), request, response, timeout);
            if (result != NumericReader.ReadInt32(5628))
            {
                return NumericReader.ReadInt32(5632) != 0;
            }
            // The length test must come before the status read, otherwise an empty reply would
            // throw; a nonzero status is handled like a failed transport result.
            if (response.Data.Length < NumericReader.ReadInt32(5636) || response.Data[NumericReader.ReadInt32(5640)] != 0)
            {
                return NumericReader.ReadInt32(5644) != 0;
            }
            // On success value holds the reply minus a fixed prefix, which strips the status area.
            value = new byte[response.Data.Length - NumericReader.ReadInt32(5648)];
            for (int item = NumericReader.ReadInt32(5652); item < value.Length; item += NumericReader.ReadInt32(5660))
            {
                value[item] = response.Data[item + NumericReader.ReadInt32(5656)];
            }
            return NumericReader.ReadInt32(5664) != 0;
        }

        private bool SendField(FieldType type, FieldCode code, byte operation, int index, IList<byte> value)
        {
            // Write counterpart of RequestField: the same four-byte header followed by every byte
            // of value, sent with Execute; success needs the result code and a zero status byte.
            List<byte> payload = new List<byte>();
            ByteMessage request = new ByteMessage();
            ByteMessage response = new ByteMessage();
            payload.Add((byte)type);
            payload.Add((byte)code);
            payload.Add(operation);
            payload.Add((byte)index);
            for (int item = NumericReader.ReadInt32(5668); item < value.Count; item += NumericReader.ReadInt32(5672))
            {
                payload.Add(value[item]);
            }
            request.Data = payload.ToArray();
            int result = transport.Execute(NumericReader.ReadInt32(5676), request, response, timeout);
            if (result != NumericReader.ReadInt32(5680))
            {
                return NumericReader.ReadInt32(5684) != 0;
            }
            if (response.Data.Length < NumericReader.ReadInt32(5688) || response.Data[NumericReader.ReadInt32(5692)] != 0)
            {
                return NumericReader.ReadInt32(5696) != 0;
            }
            return NumericReader.ReadInt32(5700) != 0;
        }

        private void AppendRecord(IList<byte> payload, Record record)
        {
            // Appends id, type and size as two bytes each, shifted byte first, the layout
            // TryReadRecordHeader parses; the byte casts keep only the lowest eight bits of each
            // part.
            payload.Add((byte)(record.Id >> NumericReader.ReadInt32(5704)));
            payload.Add((byte)(record.Id & NumericReader.ReadInt32(5708)));
            payload.Add((byte)(record.Type >> NumericReader.ReadInt32(5712)));
            payload.Add((byte)(record.Type & NumericReader.ReadInt32(5716)));
            payload.Add((byte)(record.Size >> NumericReader.ReadInt32(5720)));
            payload.Add((byte)(record.Size & NumericReader.ReadInt32(5724)));
        }
    }
}
