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

            // The sum is cut to its low byte and then inverted. For bytes 0x01 and 0x02 the sum is
            // 3, and 3 ^ 0xFF gives 0xFC.
            uRval = (byte)(uSum ^ 0xFF);	// last step -- flip all the bits

            return uRval;
        }

        // Frame: DLE STX type object data DLE ETX checksum, checked over type..last data byte
        public bool TestChecksum(byte[] frame)
        {
            // The five bytes skipped are DLE STX at the front and DLE ETX plus the checksum at the
            // end. A frame shorter than five bytes throws.
            byte[] data = new byte[frame.Length - 5];
            Array.Copy(frame, 2, data, 0, data.Length);
            return ComputeChecksum(data, (UInt32)data.Length) == frame[frame.Length - 1];
        }
    }
}
