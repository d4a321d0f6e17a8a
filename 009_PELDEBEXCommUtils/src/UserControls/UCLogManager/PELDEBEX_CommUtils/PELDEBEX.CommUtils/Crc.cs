/*
 * Computes 16-bit CRC checksums from a 256-entry lookup table built at construction, and also a
 * separate one-byte additive checksum. CRC16 mode uses the bit-reversed polynomial 0xA001 with a
 * table processed least significant bit first and a starting value of zero. CRC16_CCITT uses
 * 0x1021 processed most significant bit first and starts from 0xFFFF. ComputeChecksumBytes runs
 * the selected algorithm and returns the result high byte first.
 */
using System;

namespace CommUtils
{
	public class CRC
	{
		public enum CRCMode
		{
			CRC16 = 0,
			CRC16_CCITT = 1
		}

		public enum InitialCRCValue
		{
			ZEROS = 0x0000,
			NONZERO_1 = 0xffff,
			NONZERO_2 = 0x1D0F
		}

        private int m_CRCMode;
        private UInt16 m_polynomial;
        private UInt16[] m_table;
        private UInt16 m_initialValue;

		#region Constructors

		/// <summary>
		/// Leaves the table unbuilt and the mode at 0, so ComputeChecksumBytes fails with a wrapped
		/// exception for any non-zero length; ComputeChecksumByte needs no table.
		/// </summary>
		public CRC( )
		{
			
		}

		public CRC( CRCMode crcMode )
		{
			m_CRCMode = (int)crcMode;

			switch( crcMode )
			{
				case CRCMode.CRC16:
                    m_polynomial = 0xa001;
                    m_table = new UInt16[256];
                    CreateCRCTable();
                    break;
				case CRCMode.CRC16_CCITT:
                    m_polynomial = 0x1021;
                    m_table = new UInt16[256];
                    CreateCRCTable(InitialCRCValue.NONZERO_1);
                    break;
				default:
					// Only reachable for a CRCMode cast from an undefined integer.
					throw new Exception( "CRC mode missing." );
			}
		}

		#endregion Constructors
		
		private void CreateCRCTable( )
        {
            UInt16 value;
            UInt16 temp;
            for (UInt16 i = 0; i < m_table.Length; ++i)
            {
                value = 0;
                // Each table entry is the CRC of the single byte i: the value shifts right and is
                // xored with the polynomial whenever the low bit of value xor data is set.
                temp = i;
                for (byte j = 0; j < 8; ++j)
                {
                    if (((value ^ temp) & 0x0001) != 0)
                    {
                        value = (UInt16)((value >> 1) ^ m_polynomial);
                    }
                    else
                    {
                        value >>= 1;
                    }
                    temp >>= 1;
                }
                m_table[i] = value;
            }
        }

        private void CreateCRCTable(InitialCRCValue initialValue)
        {
            // Stores the starting register value used in CCITT mode; the table built below does
            // not depend on it.
            m_initialValue = (UInt16)initialValue;

            UInt16 value;
            UInt16 temp;
            for (int i = 0; i < m_table.Length; ++i)
            {
                value = 0;
                // The byte sits in the upper eight bits, so its top bit is tested and shifted out
                // first.
                temp = (UInt16)(i << 8);
                for (int j = 0; j < 8; ++j)
                {

                    if (((value ^ temp) & 0x8000) != 0)
                    {

                        value = (UInt16)((value << 1) ^ m_polynomial);
                    }
                    else
                    {
                        value <<= 1;
                    }
                    temp <<= 1;
                }
                m_table[i] = value;
            }
        }

        private UInt16 ComputeChecksum(byte[] bytes, int length)
        {
            UInt16 value = 0;

            switch (m_CRCMode)
            {
                case 0:

                    value = 0x0000;
                    for (int i = 0; i < length; i++)
                    { 
                        // Reflected form: the low byte of the register xor the input byte selects
                        // the entry, and the register shifts right by eight.
                        byte index = (byte)(value ^ bytes[i]);
                        value = (UInt16)((value >> 8) ^ m_table[index]);             
                    }
                    break;
                case 1:
                    value = m_initialValue;
                    for (int i = 0; i < length; ++i)
                    {
                        // Non-reflected form: the high byte of the register xor the input byte
                        // selects the entry, and the register shifts left by eight, with the cast
                        // dropping bits above 16.
                        value = (UInt16)((value << 8) ^
                            m_table[((value >> 8) ^ (0xff & bytes[i]))]);
                    }
                    break;
            }
            
            return value;
        }

		public byte[] ComputeChecksumBytes( byte[] bytes, int length )
		{
			try
			{
				byte[] crc = null;
				UInt16 sum = 0;
				sum = ComputeChecksum( bytes, length );

				byte[] sumBytes = new byte[ 2 ];

				// High byte first, e.g. 0x1234 gives {0x12, 0x34}.
				sumBytes[ 0 ] = (byte)( sum >> 8 );
				sumBytes[ 1 ] = (byte)( sum & 0xFF );

				crc = sumBytes;

				return crc;
			}
			catch( Exception e )
			{
				throw new Exception( "Failed to compute crc. " + e.Message );
			}
		}

        public byte ComputeChecksumByte(byte[] bytes, int length)
        {
            try
            {
                int sum = 0;
                for (int i = 0; i < length; ++i)
                {
                    if (bytes[i] < 0)
                        sum += bytes[i] + 256;
                    else
                        sum += bytes[i];
                }
                // Adds all bytes in an int and inverts the low eight bits; e.g. 0x80 and 0x90 sum
                // to 0x110, xor 0xFF gives 0x1EF, and the cast keeps 0xEF.
                return (byte)(sum ^ 0xFF);
            }
            catch (Exception e)
            {
                throw new Exception("Failed to compute crc. " + e.Message);
            }
        }



	}
}
