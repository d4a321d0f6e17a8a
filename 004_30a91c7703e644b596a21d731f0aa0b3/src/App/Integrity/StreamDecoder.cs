using System;
using System.Collections.Generic;
namespace App.Integrity
{
	internal class StreamDecoder
	{
		private bool enabled;
		private uint seed;
		private byte sequence;
		private IntegrityChecker checker;
		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}
		public uint Seed
		{
			get
			{
				return seed;
			}
			set
			{
				seed = value;
			}
		}
		public StreamDecoder(uint seed)
		{
			enabled = (Constants.Get(1980) != 0);
			checker = new IntegrityChecker();
			this.seed = seed;
		}
		public int DetectFormat(byte[] frame)
		{
			if (frame[Constants.Get(1232)] != Constants.Get(1236))
			{
				return Constants.Get(1240);
			}
			byte b = frame[Constants.Get(1244)];
			if (b != Constants.Get(1248))
			{
				if (b == Constants.Get(1252))
				{
					return Constants.Get(1324);
				}
				if (b == Constants.Get(1256))
				{
					return Constants.Get(1328);
				}
				return Constants.Get(1332);
			}
			if ((frame[Constants.Get(1260)] & Constants.Get(1264)) != Constants.Get(1268) || frame[Constants.Get(1272)] != 0)
			{
				if (frame[frame.Length - Constants.Get(1296)] == Constants.Get(1300))
				{
					return Constants.Get(1304);
				}
				if (frame[frame.Length - Constants.Get(1308)] == Constants.Get(1312))
				{
					return Constants.Get(1316);
				}
				return Constants.Get(1320);
			}
			if (frame.Length == Constants.Get(1276))
			{
				return Constants.Get(1280);
			}
			if (frame.Length == Constants.Get(1284))
			{
				return Constants.Get(1288);
			}
			return Constants.Get(1292);
		}
		public int ReadPayload(List<byte> buffer, ref byte[] payload)
		{
			if (GuardSentinel.Invoke(buffer) >= Constants.Get(1336))
			{
				do
				{
					if (GuardSentinel.Invoke(buffer) == 0)
					{
						return Constants.Get(1344);
					}
					if (ByteAccessor.Invoke(buffer, Constants.Get(1348)) == Constants.Get(1352))
					{
						break;
					}
					BitReader.Invoke(buffer, ByteAccessor.Invoke(buffer, Constants.Get(1356)));
				}
				while (GuardSentinel.Invoke(buffer) >= Constants.Get(1360));
				if (GuardSentinel.Invoke(buffer) < Constants.Get(1364))
				{
					return Constants.Get(1368);
				}
				if (ByteAccessor.Invoke(buffer, Constants.Get(1372)) == Constants.Get(1376) || ByteAccessor.Invoke(buffer, Constants.Get(1380)) == Constants.Get(1384))
				{
					int num = Constants.Get(1388);
					payload = new byte[num];
					for (int i = Constants.Get(1392); i < num; i += Constants.Get(1396))
					{
						payload[i] = ByteAccessor.Invoke(buffer, i);
					}
					for (int j = Constants.Get(1400); j < num; j += Constants.Get(1408))
					{
						BitReader.Invoke(buffer, ByteAccessor.Invoke(buffer, Constants.Get(1404)));
					}
					return Constants.Get(1412);
				}
				if (GuardSentinel.Invoke(buffer) < Constants.Get(1416))
				{
					return Constants.Get(1420);
				}
				bool flag = Constants.Get(1424) != 0;
				if (ByteAccessor.Invoke(buffer, Constants.Get(1428)) == Constants.Get(1432))
				{
					int k = Constants.Get(1436);
					while (k < GuardSentinel.Invoke(buffer))
					{
						if (ByteAccessor.Invoke(buffer, k) == Constants.Get(1440))
						{
							flag = (flag ? 1 : 0) == Constants.Get(1444);
						}
						if (ByteAccessor.Invoke(buffer, k) == Constants.Get(1448) || ByteAccessor.Invoke(buffer, k) == Constants.Get(1452))
						{
							if (flag && GuardSentinel.Invoke(buffer) >= k + Constants.Get(1456))
							{
								int num2 = k + Constants.Get(1460);
								payload = new byte[num2];
								for (int l = Constants.Get(1464); l < num2; l += Constants.Get(1468))
								{
									payload[l] = ByteAccessor.Invoke(buffer, l);
								}
								for (int m = Constants.Get(1472); m < num2; m += Constants.Get(1480))
								{
									BitReader.Invoke(buffer, ByteAccessor.Invoke(buffer, Constants.Get(1476)));
								}
								payload = UnescapeBytes(payload);
								return Constants.Get(1484);
							}
						}
						k += Constants.Get(1488);
					}
					return Constants.Get(1492);
				}
				else
				{
					for (int n = Constants.Get(1496); n < Constants.Get(1508); n += Constants.Get(1504))
					{
						BitReader.Invoke(buffer, ByteAccessor.Invoke(buffer, Constants.Get(1500)));
					}
				}
				return Constants.Get(1512);
			}
			return Constants.Get(1340);
		}
		public DecodeResult Assemble(List<byte[]> chunks)
		{
			DecodeResult result = new DecodeResult();
			int num = Constants.Get(1516);
			uint total = (uint)Constants.Get(1520);
			uint num2 = (uint)Constants.Get(1524);
			uint num3 = (uint)Constants.Get(1528);
			for (int i = Constants.Get(1532); i < ChunkList.Invoke(chunks); i += Constants.Get(1540))
			{
				total += (uint)(ChunkAccess.Invoke(chunks, i).Length - Constants.Get(1536));
			}
			byte[] data = new byte[(long)total];
			num = ChunkList.Invoke(chunks);
			foreach (byte[] array in chunks)
			{
				if (num2 == 0u)
				{
					byte b = (byte)(array[Constants.Get(1544)] & Constants.Get(1548));
					if (b <= (uint)Constants.Get(1552))
					{
						if (b != Constants.Get(1556))
						{
							if (b == Constants.Get(1560))
							{
								result.Type = (byte)Constants.Get(1572);
							}
						}
						else
						{
							result.Type = (byte)Constants.Get(1580);
						}
					}
					else if (b != Constants.Get(1564))
					{
						if (b == Constants.Get(1568))
						{
							result.Type = (byte)Constants.Get(1584);
						}
					}
					else
					{
						result.Type = (byte)Constants.Get(1576);
					}
					result.Code = array[Constants.Get(1588)];
				}
				else if (array[Constants.Get(1592)] != num2)
				{
					ChunkReset.Invoke(chunks);
					return null;
				}
				int num4 = Constants.Get(1596);
				while (num4 < array.Length - Constants.Get(1608))
				{
					data[num3] = array[num4];
					num3 += (uint)Constants.Get(1600);
					num4 += Constants.Get(1604);
				}
				num2 += (uint)Constants.Get(1612);
				num -= Constants.Get(1616);
				if (num == 0)
				{
					result.Data = data;
					break;
				}
			}
			ChunkReset.Invoke(chunks);
			return result;
		}
		private byte[] EscapeBytes(byte[] data)
		{
			uint count = (uint)Constants.Get(1620);
			byte[] array = data;
			for (int i = Constants.Get(1624); i < array.Length; i += Constants.Get(1636))
			{
				byte b = array[i];
				if (b == Constants.Get(1628))
				{
					count += (uint)Constants.Get(1632);
				}
			}
			if (count != 0u)
			{
				byte[] array2 = new byte[data.Length + (long)(ulong)count];
				uint num = (uint)Constants.Get(1640);
				for (int j = Constants.Get(1644); j < data.Length; j += Constants.Get(1660))
				{
					array2[num] = data[j];
					num += (uint)Constants.Get(1648);
					if (data[j] == Constants.Get(1652))
					{
						array2[num] = data[j];
						num += (uint)Constants.Get(1656);
					}
				}
				return array2;
			}
			return data;
		}
		private byte[] UnescapeBytes(byte[] data)
		{
			uint count = (uint)Constants.Get(1664);
			for (int i = Constants.Get(1668); i < data.Length - Constants.Get(1684); i += Constants.Get(1680))
			{
				if (data[i] == Constants.Get(1672))
				{
					count += (uint)Constants.Get(1676);
				}
			}
			if (count != 0u)
			{
				count /= (uint)Constants.Get(1688);
				byte[] array = new byte[data.Length - (long)(ulong)count];
				byte b = (byte)Constants.Get(1692);
				uint num = (uint)Constants.Get(1696);
				try
				{
					for (int j = Constants.Get(1700); j < data.Length; j += Constants.Get(1732))
					{
						array[num] = data[j];
						num += (uint)Constants.Get(1704);
						if (j >= Constants.Get(1708) || j < data.Length - Constants.Get(1712))
						{
							if (data[j] == Constants.Get(1716) && b == Constants.Get(1720))
							{
								num -= (uint)Constants.Get(1724);
								b = (byte)Constants.Get(1728);
							}
							else
							{
								b = data[j];
							}
						}
					}
					return array;
				}
				catch (Exception ex)
				{
					string text = ExceptionText.Invoke(ex);
					return data;
				}
			}
			return data;
		}
		public byte[] CreateHeader()
		{
			byte[] array = new byte[Constants.Get(1736)];
			array[Constants.Get(1740)] = (byte)Constants.Get(1744);
			array[Constants.Get(1748)] = (byte)Constants.Get(1752);
			return array;
		}
		public byte[] CreateTrailer()
		{
			byte[] array = new byte[Constants.Get(1756)];
			array[Constants.Get(1760)] = (byte)Constants.Get(1764);
			array[Constants.Get(1768)] = (byte)Constants.Get(1772);
			return array;
		}
		public byte[] BuildPacket()
		{
			byte[] array = new byte[Constants.Get(1776)];
			byte[] array2 = new byte[Constants.Get(1780)];
			array[Constants.Get(1784)] = (byte)Constants.Get(1788);
			array[Constants.Get(1792)] = (byte)Constants.Get(1796);
			array[Constants.Get(1800)] = (byte)Constants.Get(1804);
			ApplySequence(ref array);
			array2[Constants.Get(1808)] = (byte)Constants.Get(1812);
			array2[Constants.Get(1816)] = (byte)Constants.Get(1820);
			array2[Constants.Get(1824)] = array[Constants.Get(1828)];
			array2[Constants.Get(1832)] = array[Constants.Get(1836)];
			array2[Constants.Get(1840)] = array[Constants.Get(1844)];
			array2[Constants.Get(1848)] = (byte)Constants.Get(1852);
			array2[Constants.Get(1856)] = (byte)Constants.Get(1860);
			array2[Constants.Get(1864)] = checker.ComputeChecksum(array);
			return array2;
		}
		public byte[] BuildShortPacket()
		{
			byte[] array = new byte[Constants.Get(1868)];
			byte[] array2 = new byte[Constants.Get(1872)];
			array[Constants.Get(1876)] = (byte)Constants.Get(1880);
			array[Constants.Get(1884)] = (byte)Constants.Get(1888);
			array2[Constants.Get(1892)] = (byte)Constants.Get(1896);
			array2[Constants.Get(1900)] = (byte)Constants.Get(1904);
			array2[Constants.Get(1908)] = (byte)Constants.Get(1912);
			array2[Constants.Get(1916)] = (byte)Constants.Get(1920);
			array2[Constants.Get(1924)] = (byte)Constants.Get(1928);
			array2[Constants.Get(1932)] = (byte)Constants.Get(1936);
			array2[Constants.Get(1940)] = checker.ComputeChecksum(array);
			return array2;
		}
		private void IncrementSequence()
		{
			sequence = (byte)(sequence + Constants.Get(1944));
			if (sequence >= Constants.Get(1948))
			{
				sequence = (byte)Constants.Get(1952);
			}
		}
		private void DecrementSequence()
		{
			sequence = (byte)(sequence - Constants.Get(1956));
			if (sequence < Constants.Get(1960))
			{
				sequence = (byte)Constants.Get(1964);
			}
		}
		private void ApplySequence(ref byte[] packet)
		{
			if (enabled)
			{
				packet[Constants.Get(1968)] |= (byte)Constants.Get(1972);
				packet[Constants.Get(1976)] |= sequence;
				this.IncrementSequence();
			}
		}
	}
}
