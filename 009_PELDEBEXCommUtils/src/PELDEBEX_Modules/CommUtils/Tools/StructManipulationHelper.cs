namespace CommUtils
{
    /// <summary>
    /// Helper class to swap endianity on bytes to perform them.
    /// </summary>
    internal static class SwapEndianity
    {
        /// <summary>
        /// Method to swapp endianity
        /// </summary>
        /// <param name="start">start index to swap</param>
        /// <param name="end">end index to swap</param>
        /// <param name="data">the data to swap endianity of</param>
        public static void Swap(uint start, uint end, byte[] data)
        {
            // Create new array with the data in reversed order.
            byte[] tmp = new byte[end - start + 1];

            // Reverses bytes start..end inclusive. For example, start 2 and end 5 use a 4-byte
            // temp array, and data[2] goes into tmp[3]. Requires start <= end < data.Length.
            for (int i = (int)start; i <= end; i++)
                tmp[(end - i)] = data[i];
           
            // Transfer reversed order to original array.
            int j = (int)start;
            // Copies the reversed bytes back over the same range, in place.
            foreach (byte b in tmp)
            {
                data[j] = b;
                j++;
            }
        }
    }
}
