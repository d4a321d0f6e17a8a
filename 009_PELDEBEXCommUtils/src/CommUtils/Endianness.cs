using System;

namespace CommUtils
{
    /// <summary>
    /// Byte order helpers. Every method rethrows any failure as a plain Exception whose message
    /// carries only the inner message text.
    /// </summary>
    public class Endianness
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Endianness() { }

        /// <summary>
        /// Converts a specified Int32 value to a little endian byte array.
        /// </summary>
        /// <param name="data">The Int32 value to convert to a little endian byte array.</param>
        /// <returns>The resulting byte array from the conversion.</returns>
        public Byte[] IntToByteArray(Int32 data)
        {
            // Least significant byte first, so 0x12345678 becomes 78 56 34 12. Masking with 0xFF
            // keeps negative inputs correct after the arithmetic shift.
            Byte[] outputBuffer = new Byte[4];

            try
            {
                outputBuffer[0] = (byte)((data >> 0x00) & 0xFF);
                outputBuffer[1] = (byte)((data >> 0x08) & 0xFF);
                outputBuffer[2] = (byte)((data >> 0x10) & 0xFF);
                outputBuffer[3] = (byte)((data >> 0x18) & 0xFF);
            }
            catch (Exception exc)
            { throw new Exception("Endianness failed to convert int to byte array. " + exc.Message); }

            return outputBuffer;
        }

        /// <summary>
        /// Converts a byte array to a 16-bit signed short integer.
        /// </summary>
        /// <param name="data">The byte array to convert.</param>
        /// <returns>A 16-bit signed short integer.</returns>
        public short ByteArrayToShort(Byte[] data)
        {
            // Reads big endian, the opposite of IntToByteArray: {0x01, 0x02} gives 258. Only the
            // first two bytes are used, and in the default unchecked context {0xFF, 0xFF} wraps to
            // -1.
            Int16 returnValue = 0;
            try
            { returnValue = (Int16)((data[0] << 8) + data[1]); }
            catch (Exception exc)
            { throw new Exception("Endianness failed to convert byte array to short. " + exc.Message); }

            return returnValue;
        }

        /// <summary>
        /// Swaps every 32 bit word byte order in a byte array.
        /// </summary>
        /// <param name="data">Byte array to swap.</param>
        /// <returns>The resulting byte array.</returns>
        public Byte[] Swap32Endian(Byte[] data)
        {
            try
            {
                // Reverses each 4-byte group in place and returns the same array, so the caller's
                // buffer changes: 01 02 03 04 becomes 04 03 02 01. A length not divisible by 4
                // returns null with the data untouched.
                Byte[] temp = new Byte[4];

                // data array length must be multiple of four bytes (32-bit)
                if ((data.Length % 4) != 0)
                    return null;

                for (int i = 0; i < data.Length; i += 4)
                {
                    // Copy the original bytes to a temporary array.
                    temp[0] = data[i + 0];
                    temp[1] = data[i + 1];
                    temp[2] = data[i + 2];
                    temp[3] = data[i + 3];

                    // Copy the bytes in opposite order to the each word position.
                    data[i + 0] = temp[3];
                    data[i + 1] = temp[2];
                    data[i + 2] = temp[1];
                    data[i + 3] = temp[0];
                }
            }
            catch (Exception exc)
            { throw new Exception("Failed to swap 32 endian. " + exc.Message); }

            return data;
        }

        /// <summary>
        /// Swaps every 16 bit word byte order in a byte array.
        /// </summary>
        /// <param name="data">Byte array to swap.</param>
        /// <returns>The resulting byte array.</returns>
        public Byte[] Swap16Endian(Byte[] data)
        {
            try
            {
                // Swaps each 2-byte pair in place: 01 02 03 04 becomes 02 01 04 03. An odd length
                // returns null with nothing changed.
                Byte[] temp = new Byte[2];

                // data array length must be multiple of two bytes (16-bit)
                if ((data.Length % 2) != 0)
                    return null;

                for (int i = 0; i < data.Length; i += +2)
                {
                    // Copy the original bytes to a temporary array.
                    temp[0] = data[i + 0];
                    temp[1] = data[i + 1];

                    // Copy the bytes in opposite order to the each word position.
                    data[i + 0] = temp[1];
                    data[i + 1] = temp[0];
                }
            }
            catch (Exception exc)
            { throw new Exception("Failed to swap 16 endian. " + exc.Message); }

            return data;
        }

        /// <summary>
        /// Swaps the byte order.
        /// </summary>
        /// <param name="data">Byte array to swap.</param>
        /// <returns>The resulting byte array.</returns>
        public Byte[] SwapBytes(Byte[] data)
        {
            Byte[] buffer = null;

            try
            {
                // Unlike the swap methods, this builds a new reversed array and leaves the input
                // unchanged. An empty input gives an empty array.
                buffer = new Byte[data.Length];

                for (int i = 0; i < data.Length; i++)
                    buffer[(buffer.Length - 1) - i] = data[i];
            }
            catch (Exception exc)
            { throw new Exception("Failed to swap endianity. " + exc.Message); }

            return buffer;
        }
    }
}
