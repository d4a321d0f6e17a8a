/*
 * Validates a byte array whose last byte should equal a checksum that Accumulate folds, starting
 * from zero, over all the bytes before it.
 */
using System;
namespace App
{
    public partial class ChecksumValidator
    {
        public ChecksumValidator()
        {
            
        }
        
        public bool IsValid(byte[] data)
        {
            // An empty array throws on the index. A one-byte array is valid only when that byte is
            // 0, because summing no bytes leaves the start value.
            if (data[data.Length - 1] == ComputeChecksum(data, 0, data.Length - 1))
            {
                return true;
            }

            return false;
        }
        
        public byte ComputeChecksum(byte[] data, int offset, int count)
        {
            var checksum = (byte)0;            var block = new byte[count];
            Array.Copy(data, offset, block, 0, count);
            for (var i = 0; i < block.Length; i = i + 1)
            {
                checksum = Accumulate(checksum, block[i]);
            }

            return checksum;
        }
    }
}
