using System;

namespace App
{
    public class ChecksumCalculator
    {
        public byte ComputeChecksum(byte[] sBuf, UInt32 uBufLen)
        {
            byte uRval = 0;	// This is the return value or calculated checksum
            int uSum = 0;

            for (int i = 0; i < uBufLen; i += 1)
                uSum += sBuf[i];

            uRval = (byte)(uSum ^ 0xFF);	// last step -- flip all the bits

            return uRval;
        }
    }
}
