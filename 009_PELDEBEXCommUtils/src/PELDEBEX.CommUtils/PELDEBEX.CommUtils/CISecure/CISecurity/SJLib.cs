/*
 * Computes a 16-bit table-driven CRC over a byte array, and also a one-byte additive checksum.
 * Every constant it uses, such as the polynomial, table size, shifts, masks and loop bounds, is
 * fetched from EmbeddedReader.ReadInt by offset. The TableMode passed to the constructor picks the
 * polynomial and builds the lookup table once. ComputeCrc later branches on that same stored mode,
 * so the table direction and the update step match. ComputeCrcBytes packs the CRC into bytes, and
 * ComputeChecksum uses no table.
 */
using System;
using System.Security;
using System.Resources;

namespace App
{
	public class Crc16
	{
		/// <summary>
		/// Holds the TableMode as an int, so ComputeCrc's case 0 and case 1 line up with Standard
		/// and Reflected.
		/// </summary>
		private int bitOrder;

		ushort polynomial;
		ushort[] CRCTable;

		/// <summary>
		/// Starting register value for the Reflected path; only BuildTable(CrcVariant) sets it.
		/// </summary>
		ushort crc16_lsb_init_val;

		public Crc16() { ;}

		public Crc16(Crc16.TableMode mode)
		{
			bitOrder = (int)mode;

			// Any value other than the two enum members throws, so an instance made through this
			// constructor always has a polynomial and a built table.
			switch (mode)
			{
				case TableMode.Standard:
					polynomial = (ushort)EmbeddedReader.ReadInt(216);
					CRCTable = new ushort[EmbeddedReader.ReadInt(220)];
					BuildTable();
					break;
				case TableMode.Reflected:
					polynomial = (ushort)EmbeddedReader.ReadInt(224);
					CRCTable = new ushort[EmbeddedReader.ReadInt(228)];
					BuildTable((CrcVariant)EmbeddedReader.ReadInt(232));
					break;
				default:
					throw new Exception("No Such BitOrder");
			}

		}

		/// <summary>
		/// Builds each entry bit by bit from a read starting value. On each step the register
		/// shifts right and XORs in the polynomial when the masked bit of register XOR index is
		/// set; the index shifts right alongside it.
		/// </summary>
		private void BuildTable()
		{
			{
				ushort value, c;

				for (ushort i = (ushort)EmbeddedReader.ReadInt(44); i < CRCTable.Length; i = (ushort)(i + EmbeddedReader.ReadInt(80)))
				{
					value = (ushort)EmbeddedReader.ReadInt(48);
					c = i;

					for (byte j = (byte)EmbeddedReader.ReadInt(52); j < EmbeddedReader.ReadInt(76); j = (byte)(j + EmbeddedReader.ReadInt(72)))
					{
						if (((value ^ c) & EmbeddedReader.ReadInt(56)) != 0)
						{
							value = (ushort)((value >> EmbeddedReader.ReadInt(60)) ^ polynomial);
						}
						else
						{
							value = (ushort)(value >> EmbeddedReader.ReadInt(64));
						}

						c = (ushort)(c >> EmbeddedReader.ReadInt(68));
					}

					CRCTable[i] = value;
				}
			}
		}

		/// <summary>
		/// Works like BuildTable() but shifts left instead of right, and first shifts the index
		/// left into the register. It also records the seed that ComputeCrc uses for this mode.
		/// </summary>
		private void BuildTable(CrcVariant val)
		{
			crc16_lsb_init_val = (ushort)val;
			{

				ushort value, crc;
				for (int i = EmbeddedReader.ReadInt(84); i < CRCTable.Length; i += EmbeddedReader.ReadInt(124))
				{
					value = (ushort)EmbeddedReader.ReadInt(88);
					crc = (ushort)(i << EmbeddedReader.ReadInt(92));
					for (int j = EmbeddedReader.ReadInt(96); j < EmbeddedReader.ReadInt(120); j += EmbeddedReader.ReadInt(116))
					{
						if (((value ^ crc) & EmbeddedReader.ReadInt(100)) != 0)
						{
							value = (ushort)((value << EmbeddedReader.ReadInt(104)) ^ polynomial);
						}
						else
						{
							value = (ushort)(value << EmbeddedReader.ReadInt(108));
						}

						crc = (ushort)(crc << EmbeddedReader.ReadInt(112));
					}

					CRCTable[i] = value;
				}
			}
		}

		/// <summary>
		/// In Standard mode the register is XORed with each byte, the result indexes the table, and
		/// the register shifts right and XORs the entry. In Reflected mode the register starts from
		/// the stored seed, shifts left, and is indexed by the shifted register XOR the masked
		/// byte. Only the first len bytes are read, so a len greater than input.Length throws.
		/// </summary>
		private ushort ComputeCrc(byte[] input, int len)
		{

			ushort lsb = (ushort)EmbeddedReader.ReadInt(128);

			switch (bitOrder)
			{
				case 0:
					lsb = (ushort)EmbeddedReader.ReadInt(132);
					for (int i = EmbeddedReader.ReadInt(136); i < len; i += EmbeddedReader.ReadInt(144))
					{
						// The byte cast keeps only the low 8 bits: 0x1234 ^ 0x56 = 0x1262 gives
						// index 0x62.
						byte tab_index = (byte)(lsb ^ input[i]);
						lsb = (ushort)((lsb >> EmbeddedReader.ReadInt(140)) ^ CRCTable[tab_index]);
					}

					break;

				case 1:
					lsb = crc16_lsb_init_val;
					for (int i = EmbeddedReader.ReadInt(148); i < len; i += EmbeddedReader.ReadInt(164))
					{
						lsb = (ushort)((lsb << EmbeddedReader.ReadInt(152)) ^ CRCTable[((lsb >> EmbeddedReader.ReadInt(156)) ^ (EmbeddedReader.ReadInt(160) & input[i]))]);
					}

					break;
			}

			return lsb;
		}

		/// <summary>
		/// Splits the CRC into bytes, with one element taking the register shifted right and
		/// another the register masked. Any failure is rethrown as a new Exception that carries
		/// only the inner message behind a fixed prefix.
		/// </summary>
		public byte[] ComputeCrcBytes(byte[] input, int len)
		{
			byte[] checkBytes = null;
			try
			{
				ushort lsb = (ushort)0;

				lsb = ComputeCrc(input, len);

				byte[] hexBytes = new byte[EmbeddedReader.ReadInt(172)];

				hexBytes[EmbeddedReader.ReadInt(176)] = (byte)(lsb >> EmbeddedReader.ReadInt(180));
				hexBytes[EmbeddedReader.ReadInt(184)] = (byte)(lsb & EmbeddedReader.ReadInt(188));

				checkBytes = hexBytes;
				return checkBytes;
			}
			catch (Exception ex)
			{
				throw new Exception("MACodec.Crc16:" + ex.Message);
			}
		}

		/// <summary>
		/// Sums the first len bytes and adds an extra amount to each byte below a read threshold.
		/// It then XORs the total, and the cast keeps only the low 8 bits, so a running total of
		/// 300 contributes as 44.
		/// </summary>
		public byte ComputeChecksum(byte[] input, int len)
		{
			try
			{
				int i = EmbeddedReader.ReadInt(192);
				for (int j = EmbeddedReader.ReadInt(196); j < len; j += EmbeddedReader.ReadInt(208))
				{
					if (input[j] < EmbeddedReader.ReadInt(200))
					{
						i += input[j] + EmbeddedReader.ReadInt(204);
					}
					else
					{
						i += input[j];
					}
				}

				return (byte)(i ^ EmbeddedReader.ReadInt(212));
			}
			catch (Exception ex)
			{
				throw new Exception("MACodec.Crc16:" + ex.Message);
			}
		}

		public enum TableMode
		{
			Standard = 0,
			Reflected = 1
		}

		/// <summary>
		/// Seed values for the Reflected CRC register. The constructor casts a read int to this
		/// type, so the seed need not be one of these members.
		/// </summary>
		public enum CrcVariant
		{
			Zero = 0x0000,
			AllOnes = ushort.MaxValue,
			Custom = 0x1D0F,
		}
	}
}
