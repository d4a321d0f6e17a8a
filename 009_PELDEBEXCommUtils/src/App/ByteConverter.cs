/*
 * Converts between integers and byte arrays and rearranges bytes within arrays. Every array size,
 * index, shift, mask, divisor and loop step comes from EmbeddedReader.ReadInt at fixed offsets, so
 * the real layout lives in that table. The methods share no state. Any failure, including a null
 * argument or an index out of range, is rethrown as a plain Exception whose message holds a label
 * and the inner exception's text. The two swap methods change the caller's array in place and
 * return it, while Reverse builds a new array.
 */
using System;

namespace App
{
  public class ByteConverter
    {
    public ByteConverter()
        {
        }

    public byte[] ToBytes(int value)
        {
            byte[] r = new byte[EmbeddedReader.ReadInt(748)];

            try
            {
                // Each slot gets value shifted right by a read amount and then masked. The shift
                // sign-extends because value is an int, and the byte cast keeps only the low eight
                // bits.
                r[EmbeddedReader.ReadInt(752)] = (byte)(value & EmbeddedReader.ReadInt(756));
                r[EmbeddedReader.ReadInt(760)] = (byte)((value >> EmbeddedReader.ReadInt(764)) & EmbeddedReader.ReadInt(768));
                r[EmbeddedReader.ReadInt(772)] = (byte)((value >> EmbeddedReader.ReadInt(776)) & EmbeddedReader.ReadInt(780));
                r[EmbeddedReader.ReadInt(784)] = (byte)((value >> EmbeddedReader.ReadInt(788)) & EmbeddedReader.ReadInt(792));
            }
            catch (System.Exception ex)
            {
                throw new Exception("ByteOperator >> IntToBtye " + ex.ToString());
            }

            return r;

        }

    public short ToShort(byte[] data)
        {
            // This read value is only a starting result. The computation below replaces it on
            // success, and on failure an exception is thrown instead.
            short r = (short)EmbeddedReader.ReadInt(796);

            try
            {
                // The byte at one index is shifted left and the byte at the other is added, then
                // the sum is cast to short.
                r = (short)(((data[EmbeddedReader.ReadInt(800)])<<EmbeddedReader.ReadInt(804)) + (data[EmbeddedReader.ReadInt(808)]));
            }
            catch (System.Exception ex)
            {
                throw new Exception("ByteOperator >> BytetoShort " + ex.ToString());
            }

            return r;

        }

    public byte[] ReverseEachFourBytes(byte[] data)
        {
            try
            {
                byte[] r = new byte[EmbeddedReader.ReadInt(812)];
                // A length that is not a multiple of the read divisor returns null before any byte
                // of data is changed.
                if (data.Length % EmbeddedReader.ReadInt(816) != 0)
                {
                    return null;
                }
                for (int i = EmbeddedReader.ReadInt(820); i < data.Length; i += EmbeddedReader.ReadInt(880))
                {
                    // Each group is copied into the scratch array first, so writing back into data
                    // never reads a byte already overwritten in that group.
                    r[EmbeddedReader.ReadInt(824)] = data[i];
                    r[EmbeddedReader.ReadInt(828)] = data[i + EmbeddedReader.ReadInt(832)];
                    r[EmbeddedReader.ReadInt(836)] = data[i + EmbeddedReader.ReadInt(840)];
                    r[EmbeddedReader.ReadInt(844)] = data[i + EmbeddedReader.ReadInt(848)];
                    data[i] = r[EmbeddedReader.ReadInt(852)];
                    data[i + EmbeddedReader.ReadInt(856)] = r[EmbeddedReader.ReadInt(860)];
                    data[i + EmbeddedReader.ReadInt(864)] = r[EmbeddedReader.ReadInt(868)];
                    data[i + EmbeddedReader.ReadInt(872)] = r[EmbeddedReader.ReadInt(876)];
                }
            }
            catch (System.Exception ex)
            {
                throw new Exception("ByteOperator >> quadEquilibriumSortingByteArray " + ex.ToString());
            }

            return data;
        }

    public byte[] SwapEachTwoBytes(byte[] data)
        {
            try
            {
                byte[] r = new byte[EmbeddedReader.ReadInt(884)];
                if (data.Length % EmbeddedReader.ReadInt(888) != 0)
                {
                    return null;
                }
                for (int i = EmbeddedReader.ReadInt(892); i < data.Length; i += EmbeddedReader.ReadInt(920))
                {
                    r[EmbeddedReader.ReadInt(896)] = data[i];
                    r[EmbeddedReader.ReadInt(900)] = data[i + EmbeddedReader.ReadInt(904)];
                    data[i] = r[EmbeddedReader.ReadInt(908)];
                    data[i + EmbeddedReader.ReadInt(912)] = r[EmbeddedReader.ReadInt(916)];
                }
            }
            catch (System.Exception ex)
            {
                throw new Exception("ByteOperator >> evenEquilibriumSortingByteArray " + ex.ToString());
            }

            return data;
        }

    public byte[] Reverse(byte[] data)
        {
            byte[] r = null;

            try
            {
                r = new byte[data.Length];
                // As i rises, the target index (r.Length minus the read offset minus i) falls, so
                // bytes are placed counting back from the end; data itself is left unchanged.
                for (int i = EmbeddedReader.ReadInt(924); i < data.Length; i += EmbeddedReader.ReadInt(932))
                {
                    r[r.Length - EmbeddedReader.ReadInt(928) - i] = data[i];
                }
                return r;
            }
            catch (System.Exception ex)
            {
                throw new Exception("ByteOperator >> recombinationByteArray " + ex.ToString());
            }

        }
    }
}
