/*
 * Reverses in place the bytes of data from index start through end, both inclusive, by way of a
 * reversed temporary copy.
 */
namespace App
{
    internal static class ByteRangeMover
    {
        public static void CopyRangeReversed(uint start, uint end, byte[] data)
        {
            byte[] buffer = new byte[(uint)((int)(end - start) + 1)];
            for (int i = (int)start; i <= end; i++)
            {
                // Index end - i mirrors the range: with start 2 and end 4, data[2] lands in
                // buffer[2] and data[4] in buffer[0].
                buffer[end - i] = data[i];
            }
            int pos = (int)start;
            foreach (byte b in buffer)
            {
                data[pos] = b;
                pos++;
            }
        }
    }
}
