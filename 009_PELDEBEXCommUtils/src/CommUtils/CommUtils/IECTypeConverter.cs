/*
 * Converts values between text, raw byte buffers and display strings for a set of numbered data
 * types. Each type's name, size and range are loaded once into a dictionary by the constructors.
 * The lookup helpers, formatters and the TryReadValue, TryWriteValue and TryReadObject methods all
 * consult that table. Most thresholds, sizes, offsets and return flags are not literals but ints,
 * doubles and strings fetched from EmbeddedReader and EncodedStrings at fixed offsets. The one
 * piece of mutable state is the byte-order flag, which decides whether buffers are reversed on
 * both the read and the write path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using App;

namespace CommUtils
{
    /// <summary>
    /// Holds the type table and the byte-order setting for one converter instance. Every public
    /// method reads from the table that Initialize fills in the constructor. Nothing else adds to
    /// it, so an instance works from the same set of types for its whole life, though the IECType
    /// entries themselves have public setters.
    /// </summary>
    [Serializable]
    public class IECTypeConverter
    {
        #region Variables
        private const string DECIMALS_ARE_NOT_ALLOWED = "Decimals are not allowed.";
        private const string NEGATIVE_VALUE_IS_NOT_ALLOWED = "Negative value is not allowed.";
        /// <summary>
        /// Keyed by type number, so each number can appear only once. Name lookups scan the values
        /// linearly, because the key is not the name.
        /// </summary>
        private Dictionary<IECDataTypes, IECType> _types;
        /// <summary>
        /// Byte order expected in external buffers. It is compared with BitConverter.IsLittleEndian
        /// to decide whether reads and writes reverse the byte array.
        /// </summary>
        private bool m_littleEndian;
        #endregion

        /// <summary>
        /// Creates the table, then fills it. The byte-order flag first takes a value from
        /// EmbeddedReader, but the parameter is assigned right after it, so the instance keeps
        /// whatever the caller passed.
        /// </summary>
        public IECTypeConverter(bool littleEndian)
        {
            _types = new Dictionary<IECDataTypes, IECType>();
            m_littleEndian = EmbeddedReader.ReadInt(3172) != 0;
            m_littleEndian = littleEndian;
            // Initialize fills _types with Add, so it must come after the dictionary is created on
            // the first line of the constructor.
            Initialize();
        }
        /// <summary>
        /// Same setup as the other constructor, except that the byte-order flag comes only from
        /// EmbeddedReader. Callers can still change it afterwards through the LittleEndian
        /// property.
        /// </summary>
        public IECTypeConverter()
        {
            _types = new Dictionary<IECDataTypes, IECType>();
            m_littleEndian = EmbeddedReader.ReadInt(3176) != 0;
            Initialize();
        }

        /// <summary>
        /// Classifies a type number with nested range checks. Only a number above the first bound,
        /// at or below the second, and outside the inner range bounded by the third and fourth
        /// values reaches the first return flag. Every other number, including one inside that
        /// inner range, falls through to the second flag.
        /// </summary>
        public bool IsFixedWidthType(int type)
        {
            if (type > EmbeddedReader.ReadInt(964))
            {
                if (type <= EmbeddedReader.ReadInt(968))
                {
                    if (type < EmbeddedReader.ReadInt(972) || type > EmbeddedReader.ReadInt(976))
                        return EmbeddedReader.ReadInt(980) != 0;
                }
            }
            return EmbeddedReader.ReadInt(984) != 0;
        }
        /// <summary>
        /// Exact-match test against five type numbers from EmbeddedReader. A number equal to any of
        /// them gets one flag; all others get the second, with no range logic involved.
        /// </summary>
        public bool IsSignedType(int type)
        {
            if (type == EmbeddedReader.ReadInt(988) ||
                type == EmbeddedReader.ReadInt(992) ||
                type == EmbeddedReader.ReadInt(996) ||
                type == EmbeddedReader.ReadInt(1000) ||
                type == EmbeddedReader.ReadInt(1004))
                return EmbeddedReader.ReadInt(1008) != 0;
            return EmbeddedReader.ReadInt(1012) != 0;
        }

        /// <summary>
        /// Builds a new list on each call from the enum's declared values, keeping only those
        /// strictly between two bounds. Neither bound is itself included. The result depends only
        /// on the enum, not on what Initialize put in _types.
        /// </summary>
        public List<IECDataTypes> GetAllTypes()
        {
            List<IECDataTypes> l = new List<IECDataTypes>();
            // Enum.GetValues returns the values sorted by their unsigned magnitude, so the list
            // comes out in numeric order rather than in declaration order.
            foreach (IECDataTypes t in Enum.GetValues(typeof(IECDataTypes)))
            {
                if ((int)t > EmbeddedReader.ReadInt(1016))
                {
                    if ((int)t < EmbeddedReader.ReadInt(1020))
                    {
                        l.Add(t);
                    }
                }
            }
            return l;
        }

        public string GetTypeName(IECDataTypes type)
        {
            return GetTypeName((int)type);
        }

        /// <summary>
        /// For a number the enum defines, the result is the upper-cased enum member name followed
        /// by two EncodedStrings pieces wrapped around the number's decimal text. An undefined
        /// number returns only its decimal text, so callers always get a string and never an
        /// exception.
        /// </summary>
        public string GetTypeName(int type)
        {
            if (Enum.IsDefined(typeof(IECDataTypes), type))
            {
                // Enum.ToObject boxes the int as the enum type so that ToString yields the member
                // name rather than the number.
                return string.Concat(Enum.ToObject(typeof(IECDataTypes), type).ToString().ToUpper(), EncodedStrings.ReadString(1298), type.ToString(), EncodedStrings.ReadString(1303));
            }
            else
                return type.ToString();
        }
        /// <summary>
        /// Linear scan over the table values using ordinal, case-sensitive string equality. It
        /// returns the first entry whose Name matches, or null when none does, which GetTypeNumber
        /// turns into an exception.
        /// </summary>
        private IECType GetType(string name)
        {
            foreach (var type in _types.Values)
            {
                if (string.Equals(type.Name, name))
                    return type;
            }
            return null;
        }
        /// <summary>
        /// Same linear scan, matched on the entry's type number. The public lookup methods remap
        /// some numbers before calling this, and each one handles the null result in its own way.
        /// </summary>
        private IECType GetType(int typeNumber)
        {
            foreach (IECType type in _types.Values)
            {
                if ((int)type.TypeNumber == typeNumber)
                    return type;
            }
            return null;
        }
        /// <summary>
        /// Registers every known type as a row of five values: the enum number, the display name,
        /// the size in bytes, the minimum and the maximum. All are read from EmbeddedReader and
        /// EncodedStrings. Because Add uses Dictionary.Add, any two rows with the same type number
        /// throw ArgumentException during construction. Running this a second time on the same
        /// instance would throw for the same reason.
        /// </summary>
        private void Initialize()
        {
            // Each call follows one layout: an int for the type number, a string for the name, an
            // int for the size, then two doubles for the minimum and maximum, read in that order.
            Add((IECDataTypes)EmbeddedReader.ReadInt(1024),
                EncodedStrings.ReadString(1306),
                EmbeddedReader.ReadInt(1028),
                EmbeddedReader.ReadDouble(1032),
                EmbeddedReader.ReadDouble(1040));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1048),
                EncodedStrings.ReadString(1325),
                EmbeddedReader.ReadInt(1052),
                EmbeddedReader.ReadDouble(1056),
                EmbeddedReader.ReadDouble(1064));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1072),
                EncodedStrings.ReadString(1334),
                EmbeddedReader.ReadInt(1076),
                EmbeddedReader.ReadDouble(1080),
                EmbeddedReader.ReadDouble(1088));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1096),
                EncodedStrings.ReadString(1345),
                EmbeddedReader.ReadInt(1100),
                EmbeddedReader.ReadDouble(1104),
                EmbeddedReader.ReadDouble(1112));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1120),
                EncodedStrings.ReadString(1356),
                EmbeddedReader.ReadInt(1124),
                EmbeddedReader.ReadDouble(1128),
                EmbeddedReader.ReadDouble(1136));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1144),
                EncodedStrings.ReadString(1369),
                EmbeddedReader.ReadInt(1148),
                EmbeddedReader.ReadDouble(1152),
                EmbeddedReader.ReadDouble(1160));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1168),
                EncodedStrings.ReadString(1382),
                EmbeddedReader.ReadInt(1172),
                EmbeddedReader.ReadDouble(1176),
                EmbeddedReader.ReadDouble(1184));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1192),
                EncodedStrings.ReadString(1395),
                EmbeddedReader.ReadInt(1196),
                EmbeddedReader.ReadDouble(1200),
                EmbeddedReader.ReadDouble(1208));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1216),
                EncodedStrings.ReadString(1408),
                EmbeddedReader.ReadInt(1220),
                EmbeddedReader.ReadDouble(1224),
                EmbeddedReader.ReadDouble(1232));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1240),
                EncodedStrings.ReadString(1423),
                EmbeddedReader.ReadInt(1244),
                EmbeddedReader.ReadDouble(1248),
                EmbeddedReader.ReadDouble(1256));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1264),
                EncodedStrings.ReadString(1438),
                EmbeddedReader.ReadInt(1268),
                EmbeddedReader.ReadDouble(1272),
                EmbeddedReader.ReadDouble(1280));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1288),
                EncodedStrings.ReadString(1449),
                EmbeddedReader.ReadInt(1292),
                EmbeddedReader.ReadDouble(1296),
                EmbeddedReader.ReadDouble(1304));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1312),
                EncodedStrings.ReadString(1462),
                EmbeddedReader.ReadInt(1316),
                EmbeddedReader.ReadDouble(1320),
                EmbeddedReader.ReadDouble(1328));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1336),
                EncodedStrings.ReadString(1471),
                EmbeddedReader.ReadInt(1340),
                EmbeddedReader.ReadDouble(1344),
                EmbeddedReader.ReadDouble(1352));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1360),
                EncodedStrings.ReadString(1480),
                EmbeddedReader.ReadInt(1364),
                EmbeddedReader.ReadDouble(1368),
                EmbeddedReader.ReadDouble(1376));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1384),
                EncodedStrings.ReadString(1499),
                EmbeddedReader.ReadInt(1388),
                EmbeddedReader.ReadDouble(1392),
                EmbeddedReader.ReadDouble(1400));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1408),
                EncodedStrings.ReadString(1522),
                EmbeddedReader.ReadInt(1412),
                EmbeddedReader.ReadDouble(1416),
                EmbeddedReader.ReadDouble(1424));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1432),
                EncodedStrings.ReadString(1535),
                EmbeddedReader.ReadInt(1436),
                EmbeddedReader.ReadDouble(1440),
                EmbeddedReader.ReadDouble(1448));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1456),
                EncodedStrings.ReadString(1546),
                EmbeddedReader.ReadInt(1460),
                EmbeddedReader.ReadDouble(1464),
                EmbeddedReader.ReadDouble(1472));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1480),
                EncodedStrings.ReadString(1559),
                EmbeddedReader.ReadInt(1484),
                EmbeddedReader.ReadDouble(1488),
                EmbeddedReader.ReadDouble(1496));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1504),
                EncodedStrings.ReadString(1574),
                EmbeddedReader.ReadInt(1508),
                EmbeddedReader.ReadDouble(1512),
                EmbeddedReader.ReadDouble(1520));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1528),
                EncodedStrings.ReadString(1589),
                EmbeddedReader.ReadInt(1532),
                EmbeddedReader.ReadDouble(1536),
                EmbeddedReader.ReadDouble(1544));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1552),
                EncodedStrings.ReadString(1602),
                EmbeddedReader.ReadInt(1556),
                EmbeddedReader.ReadDouble(1560),
                EmbeddedReader.ReadDouble(1568));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1576),
                EncodedStrings.ReadString(1623),
                EmbeddedReader.ReadInt(1580),
                EmbeddedReader.ReadDouble(1584),
                EmbeddedReader.ReadDouble(1592));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1600),
                EncodedStrings.ReadString(1646),
                EmbeddedReader.ReadInt(1604),
                EmbeddedReader.ReadDouble(1608),
                EmbeddedReader.ReadDouble(1616));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1624),
                EncodedStrings.ReadString(1669),
                EmbeddedReader.ReadInt(1628),
                EmbeddedReader.ReadDouble(1632),
                EmbeddedReader.ReadDouble(1640));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1648),
                EncodedStrings.ReadString(1694),
                EmbeddedReader.ReadInt(1652),
                EmbeddedReader.ReadDouble(1656),
                EmbeddedReader.ReadDouble(1664));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1672),
                EncodedStrings.ReadString(1715),
                EmbeddedReader.ReadInt(1676),
                EmbeddedReader.ReadDouble(1680),
                EmbeddedReader.ReadDouble(1688));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1696),
                EncodedStrings.ReadString(1736),
                EmbeddedReader.ReadInt(1700),
                EmbeddedReader.ReadDouble(1704),
                EmbeddedReader.ReadDouble(1712));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1720),
                EncodedStrings.ReadString(1759),
                EmbeddedReader.ReadInt(1724),
                EmbeddedReader.ReadDouble(1728),
                EmbeddedReader.ReadDouble(1736));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1744),
                EncodedStrings.ReadString(1772),
                EmbeddedReader.ReadInt(1748),
                EmbeddedReader.ReadDouble(1752),
                EmbeddedReader.ReadDouble(1760));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1768),
                EncodedStrings.ReadString(1781),
                EmbeddedReader.ReadInt(1772),
                EmbeddedReader.ReadDouble(1776),
                EmbeddedReader.ReadDouble(1784));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1792),
                EncodedStrings.ReadString(1808),
                EmbeddedReader.ReadInt(1796),
                EmbeddedReader.ReadDouble(1800),
                EmbeddedReader.ReadDouble(1808));

            Add((IECDataTypes)EmbeddedReader.ReadInt(1816),
                EncodedStrings.ReadString(1827),
                EmbeddedReader.ReadInt(1820),
                EmbeddedReader.ReadDouble(1824),
                EmbeddedReader.ReadDouble(1832));
        }

        /// <summary>
        /// Wraps the five values in an IECType and stores it under its type number. This is the
        /// only place where entries enter _types.
        /// </summary>
        private void Add(IECDataTypes typeNumber,
                        string name,
                        int sizeInBytes,
                        double min,
                        double max)
        {
            // Dictionary.Add throws instead of overwriting on a duplicate key, so a repeated type
            // number stops construction rather than silently replacing an earlier row.
            _types.Add(typeNumber,
                new IECType(typeNumber,
                            name,
                            sizeInBytes,
                            min,
                            max));
        }

        /// <summary>
        /// Tests the text for a separator string from EncodedStrings. It looks only at the first
        /// occurrence: if that occurrence sits at index 0, or at the position Length minus a value
        /// from EmbeddedReader, the method returns the second flag. Text without the separator also
        /// returns the second flag. A null value throws NullReferenceException from Contains.
        /// </summary>
        private bool HasDecimals(string value)
        {
            if (value.Contains(EncodedStrings.ReadString(1836)))
            {
                int numDecimal = value.IndexOf(EncodedStrings.ReadString(1836));
                // A separator at the very start is treated like a missing one, so a string that
                // begins with it never reaches the first flag.
                if (numDecimal != 0)
                {
                    if (numDecimal != (value.Length - EmbeddedReader.ReadInt(1840)))
                        return EmbeddedReader.ReadInt(1844) != 0;
                }
            }
            return EmbeddedReader.ReadInt(1848) != 0;
        }
        /// <summary>
        /// Looks for a marker string from EncodedStrings and reports the first flag only when its
        /// first occurrence is at index 0. A marker found anywhere else, or no marker at all, gives
        /// the second flag. TryConvertHex strips and inserts this same marker string.
        /// </summary>
        private bool IsNegative(string value)
        {
            if (value.Contains(EncodedStrings.ReadString(1839)))
            {
                int dash = value.IndexOf(EncodedStrings.ReadString(1839));
                if (dash == 0)
                    return EmbeddedReader.ReadInt(1852) != 0;
            }
            return EmbeddedReader.ReadInt(1856) != 0;
        }

        private Type GetDotNetType(IECDataTypes type)
        {
            return typeof(int);
        }

        /// <summary>
        /// Resolves a type name to its number through the ordinal name scan. An unknown name throws
        /// a plain Exception whose message embeds the name. GetSizeInBytes(string) relies on that,
        /// so it also throws for unknown names.
        /// </summary>
        public int GetTypeNumber(string value)
        {
            IECType ieType = GetType(value);
            if (ieType != null)
                return (int)ieType.TypeNumber;
            else
                throw new Exception(string.Concat(EncodedStrings.ReadString(1842), value, EncodedStrings.ReadString(1861)));
        }

        /// <summary>
        /// Works on the distance from a base number read from EmbeddedReader. Only distances 0, 1,
        /// 2, 4, 5, 6 and 8 map to a result. Distances 3 and 7, any larger distance and any number
        /// below the base all throw.
        /// </summary>
        public int MapTypeCode(int typeNumber)
        {
            int type = typeNumber;
            // For example, a typeNumber equal to the base plus 5 gives a distance of 5 and returns
            // the int stored at the 1872 slot. The base plus 3 hits the default branch and throws.
            switch (type - EmbeddedReader.ReadInt(1860))
            {
                case 1:
                    return EmbeddedReader.ReadInt(1864);
                case 2:
                    return EmbeddedReader.ReadInt(1868);
                case 5:
                    return EmbeddedReader.ReadInt(1872);
                case 6:
                    return EmbeddedReader.ReadInt(1876);
                case 8:
                    return EmbeddedReader.ReadInt(1880);
                case 4:
                    return EmbeddedReader.ReadInt(1884);
                case 0:
                    return EmbeddedReader.ReadInt(1888);
                default:
                    throw new Exception(EncodedStrings.ReadString(1884));
            }
        }

        /// <summary>
        /// Builds an 8-byte-wide long by filling a buffer at the positions below byteCount and
        /// reading it back with BitConverter.ToInt64. The buffer length comes from EmbeddedReader,
        /// so a byteCount larger than that length makes the indexer throw IndexOutOfRangeException.
        /// </summary>
        private long GetMask(int byteCount)
        {
            byte[] buffer8 = new byte[EmbeddedReader.ReadInt(1892)];
            // The loop bound equals the inner condition, so inside the loop the first branch is
            // the one that runs. Positions the loop never visits keep the zero that new byte[]
            // gives them.
            for (int idx = EmbeddedReader.ReadInt(1896); idx < byteCount; idx += EmbeddedReader.ReadInt(1908))
            {
                if (idx < byteCount)
                {
                    buffer8[idx] = (byte)EmbeddedReader.ReadInt(1900);
                }
                else
                {
                    buffer8[idx] = (byte)EmbeddedReader.ReadInt(1904);
                }
            }
            // The result depends on host byte order, since BitConverter.ToInt64 reads the buffer
            // in machine order.
            return BitConverter.ToInt64(buffer8, EmbeddedReader.ReadInt(1912));
        }

        /// <summary>
        /// The cast truncates toward zero before formatting, so 3.9 is formatted as 3 and -3.9 as
        /// -3.
        /// </summary>
        public string FormatUnsigned(double value, int typeNumber)
        {
            return FormatUnsigned((long)value, typeNumber);
        }
        /// <summary>
        /// Masks the value down to the type's width, converts it to a string in the base read from
        /// EmbeddedReader, pads it on the left to a width proportional to the byte count, then adds
        /// a prefix and upper-cases the digits. GetSizeInBytes throws for an unknown type, so the
        /// zero-size fallback applies only to registered types whose size is zero.
        /// </summary>
        public string FormatUnsigned(long value, int typeNumber)
        {
            int lenBytes = GetSizeInBytes(typeNumber);
            // A zero size would give a zero width and an empty mask, so a default byte count from
            // EmbeddedReader is used instead.
            if (lenBytes == 0)
            {
                lenBytes = EmbeddedReader.ReadInt(1916);
            }
            int totalWidth = lenBytes * EmbeddedReader.ReadInt(1920);
            long mask = GetMask(lenBytes);
            // Masking keeps only the low bytes. A negative value therefore prints as its
            // two's-complement bit pattern at the type's width, not with a minus sign.
            value &= mask;
            // Convert.ToString(long, int) accepts only bases 2, 8, 10 and 16 and throws
            // ArgumentException for any other. PadLeft never shortens a string, so a value wider
            // than totalWidth is printed in full.
            string s = Convert.ToString(value, EmbeddedReader.ReadInt(1924)).PadLeft(totalWidth, (char)EmbeddedReader.ReadInt(1928));
            return string.Concat(EncodedStrings.ReadString(1935), s.ToUpper());
        }

        /// <summary>
        /// Truncates like the FormatUnsigned overload, then delegates.
        /// </summary>
        public string FormatChunks(double value, int typeNumber)
        {
            return FormatChunks((long)value, typeNumber);
        }
        /// <summary>
        /// Produces the same masked, padded digit string as FormatUnsigned. It then cuts that
        /// string into pieces of a fixed length, each followed by a separator, trims the result and
        /// appends one final character. When fewer characters remain than a threshold, the last
        /// piece takes all of them.
        /// </summary>
        public string FormatChunks(long value, int typeNumber)
        {
            string final = string.Empty;
            string str = string.Empty;
            int len = GetSizeInBytes(typeNumber);
            if (len == 0)
            {
                len = EmbeddedReader.ReadInt(1932);
            }
            int totalWidth = len * EmbeddedReader.ReadInt(1936);
            long mask = GetMask(len);
            value &= mask;
            str = Convert.ToString(value, EmbeddedReader.ReadInt(1940)).PadLeft(totalWidth, (char)EmbeddedReader.ReadInt(1944));
            StringBuilder sb = new StringBuilder();
            // Each pass removes subLen characters from str, so the loop ends once the string is
            // empty. That requires subLen to be positive on every pass.
            while (!string.IsNullOrEmpty(str))
            {
                int subLen = EmbeddedReader.ReadInt(1948);
                if (str.Length < EmbeddedReader.ReadInt(1952))
                    subLen = str.Length;
                sb.Append(string.Concat(str.Substring(EmbeddedReader.ReadInt(1956), subLen), EncodedStrings.ReadString(1940)));
                str = str.Remove(EmbeddedReader.ReadInt(1960), subLen);
            }
            // Trim removes the separator after the last piece, as long as it is whitespace, and
            // any leading whitespace. The closing character is appended after trimming, so it
            // always survives.
            final = sb.ToString().Trim();
            final += (char)EmbeddedReader.ReadInt(1964);
            return final;
        }

        /// <summary>
        /// Numbers inside a half-open range, plus one extra single number, are all folded onto one
        /// type number before the lookup, so they report that type's name. An unknown number throws
        /// a plain Exception, unlike GetMinValue and GetMaxValue, which return fallbacks.
        /// </summary>
        public string GetTypeNameOf(int typeNumber)
        {
            if ((typeNumber > EmbeddedReader.ReadInt(1968) && typeNumber <= EmbeddedReader.ReadInt(1972)) ||
                typeNumber == EmbeddedReader.ReadInt(1976))
            {
                typeNumber = EmbeddedReader.ReadInt(1980);
            }
            IECType t = GetType(typeNumber);
            if (t != null)
            {
                return t.Name;
            }
            throw new Exception(EncodedStrings.ReadString(1943));
        }
        /// <summary>
        /// Uses the same folding as GetTypeNameOf before the lookup. It throws for an unknown
        /// number, which also makes FormatUnsigned and FormatChunks throw for unknown types.
        /// </summary>
        public int GetSizeInBytes(int typeNumber)
        {
            if ((typeNumber > EmbeddedReader.ReadInt(1984) && typeNumber <= EmbeddedReader.ReadInt(1988)) ||
                typeNumber == EmbeddedReader.ReadInt(1992))
            {
                typeNumber = EmbeddedReader.ReadInt(1996);
            }
            IECType t = GetType(typeNumber);
            if (t != null)
            {
                return t.SizeInBytes;
            }
            throw new Exception(EncodedStrings.ReadString(1943));
        }
        /// <summary>
        /// Folds numbers in the same way, then returns the registered minimum. An unknown type does
        /// not throw.
        /// </summary>
        public double GetMinValue(int typeNumber)
        {
            if ((typeNumber > EmbeddedReader.ReadInt(2000) && typeNumber <= EmbeddedReader.ReadInt(2004)) ||
                typeNumber == EmbeddedReader.ReadInt(2008))
            {
                typeNumber = EmbeddedReader.ReadInt(2012);
            }
            IECType t = GetType(typeNumber);
            if (t != null)
            {
                return t.Min;
            }
            // A fallback double from EmbeddedReader is returned when no entry matches.
            return EmbeddedReader.ReadDouble(2016);
        }
        /// <summary>
        /// Mirrors GetMinValue for the maximum, with its own bounds and its own fallback.
        /// </summary>
        public double GetMaxValue(int typeNumber)
        {
            if ((typeNumber > EmbeddedReader.ReadInt(2024) && typeNumber <= EmbeddedReader.ReadInt(2028)) ||
                typeNumber == EmbeddedReader.ReadInt(2032))
            {
                typeNumber = EmbeddedReader.ReadInt(2036);
            }
            IECType t = GetType(typeNumber);
            if (t != null)
            {
                return t.Max;
            }
            return EmbeddedReader.ReadDouble(2040);
        }
        /// <summary>
        /// Throws for an unknown name through GetTypeNumber, and for an unknown number through
        /// GetSizeInBytes.
        /// </summary>
        public int GetSizeInBytes(string name)
        {
            return GetSizeInBytes(GetTypeNumber(name));
        }

        /// <summary>
        /// Copies length bytes starting at offset into a new array, then decodes that slice with
        /// the array overload. The caller's buffer is only read. The value argument is left
        /// untouched when the bounds test fails.
        /// </summary>
        public bool TryReadValue(byte[] buffer, int offset, int length, int type, ref string value)
        {
            // A buffer shorter than offset plus length returns a flag before any copying. A
            // negative offset or length still reaches BlockCopy or the array allocation, which
            // throw.
            if (buffer.Length < offset + length)
            {
                return EmbeddedReader.ReadInt(2048) != 0;
            }
            byte[] data = new byte[length];
            System.Buffer.BlockCopy(buffer, offset, data, EmbeddedReader.ReadInt(2052), length);
            return TryReadValue(data, type, ref value);
        }
        /// <summary>
        /// Decodes a byte array as the given type number and writes the decimal text, or the text
        /// for string and special types, into value. Buffers that are too short for the requested
        /// width make BitConverter throw instead of returning false. Only the minimum-length test
        /// at the top is reported through the return flag.
        /// </summary>
        public bool TryReadValue(byte[] data, int type, ref string value)
        {
            // The minimum-length test comes before value is cleared, so on this early return the
            // caller's string keeps its earlier content.
            if (data.Length < EmbeddedReader.ReadInt(2056))
            {
                return EmbeddedReader.ReadInt(2060) != 0;
            }
            // From here on value starts empty. If a BitConverter call below throws, the caller
            // sees an empty string, which ConvertValue returns as is.
            value = string.Empty;
            // Same range-and-single-number folding as the lookup helpers, so these reads decode as
            // one fixed type.
            if ((type > EmbeddedReader.ReadInt(2064) && type <= EmbeddedReader.ReadInt(2068)) ||
                type == EmbeddedReader.ReadInt(2072))
            {
                type = EmbeddedReader.ReadInt(2076);
            }
            // Works on a copy, so the reversal below never changes the caller's array.
            data = (byte[])data.Clone();
            // The array is reversed when the configured order differs from the host's. On a
            // little-endian host with the flag false, 01 02 03 04 becomes 04 03 02 01 before
            // decoding. Type 16 is never reversed because it is read as text. The whole array is
            // flipped, so with extra bytes the field read at a given offset comes from the
            // opposite end.
            if (m_littleEndian)
            {
                if (!BitConverter.IsLittleEndian && type != 16)
                {
                    Array.Reverse(data);
                }
            }
            else
            {
                if (BitConverter.IsLittleEndian && type != 16)
                {
                    Array.Reverse(data);
                }
            }
            switch (type)
            {
                // Types 1, 17, 12 and 6 take a single byte and print it from 0 to 255.
                case 1:
                    value = Convert.ToByte(data[EmbeddedReader.ReadInt(2084)]).ToString();
                    break;
                case 17:
                    value = Convert.ToByte(data[EmbeddedReader.ReadInt(2088)]).ToString();
                    break;
                case 13:
                    // Types 13, 15, 20, 14 and 9 are all decoded as unsigned 64-bit values, so a
                    // buffer of all 0xFF bytes prints 18446744073709551615 rather than -1.
                    value = BitConverter.ToUInt64(data, EmbeddedReader.ReadInt(2092)).ToString();
                    break;
                case 15:
                    value = BitConverter.ToUInt64(data, EmbeddedReader.ReadInt(2096)).ToString();
                    break;
                case 4:
                    // Types 4 and 10 are both decoded as signed 32-bit integers, and 19 and 8 as
                    // unsigned 32-bit ones. The same four bytes therefore print differently
                    // depending on which of these types is passed.
                    value = BitConverter.ToInt32(data, EmbeddedReader.ReadInt(2100)).ToString();
                    break;
                case 19:
                    value = BitConverter.ToUInt32(data, EmbeddedReader.ReadInt(2104)).ToString();
                    break;
                case 3:
                    value = BitConverter.ToInt16(data, EmbeddedReader.ReadInt(2108)).ToString();
                    break;
                case 5:
                    value = BitConverter.ToInt64(data, EmbeddedReader.ReadInt(2112)).ToString();
                    break;
                case 11:
                    value = BitConverter.ToInt64(data, EmbeddedReader.ReadInt(2116)).ToString();
                    break;
                case 20:
                    value = BitConverter.ToUInt64(data, EmbeddedReader.ReadInt(2120)).ToString();
                    break;
                case 10:
                    value = BitConverter.ToInt32(data, EmbeddedReader.ReadInt(2124)).ToString();
                    break;
                case 2:
                    // Type 2 reinterprets the byte as signed, so 0xFF prints as -1 and 0x80 as
                    // -128.
                    sbyte integer8 = (sbyte)data[EmbeddedReader.ReadInt(2128)];
                    value = integer8.ToString();
                    break;
                case 16:
                    // Counts the non-zero bytes anywhere in the buffer, not only up to the first
                    // zero, and decodes that many bytes from a fixed start index. Zero bytes in
                    // the middle therefore shorten the decoded text at its end.
                    int count = EmbeddedReader.ReadInt(2132);
                    for (int i = EmbeddedReader.ReadInt(2136); i < data.Length; i += EmbeddedReader.ReadInt(2144))
                    {
                        if (data[i] != 0)
                            count += EmbeddedReader.ReadInt(2140);
                    }
                    // Encoding.ASCII maps any byte above 127 to '?', so non-ASCII content does not
                    // survive decoding.
                    value = Encoding.ASCII.GetString(data, EmbeddedReader.ReadInt(2148), count);
                    break;
                case 12:
                    value = Convert.ToByte(data[EmbeddedReader.ReadInt(2152)]).ToString();
                    break;
                case 14:
                    value = BitConverter.ToUInt64(data, EmbeddedReader.ReadInt(2156)).ToString();
                    break;
                case 8:
                    value = BitConverter.ToUInt32(data, EmbeddedReader.ReadInt(2160)).ToString();
                    break;
                case 7:
                    value = BitConverter.ToUInt16(data, EmbeddedReader.ReadInt(2164)).ToString();
                    break;
                case 9:
                    value = BitConverter.ToUInt64(data, EmbeddedReader.ReadInt(2168)).ToString();
                    break;
                // Type 0 returns a flag and leaves value as the empty string set above.
                case 0:
                    return EmbeddedReader.ReadInt(2172) != 0;
                case 6:
                    value = Convert.ToByte(data[EmbeddedReader.ReadInt(2176)]).ToString();
                    break;
                case 18:
                    value = BitConverter.ToUInt16(data, EmbeddedReader.ReadInt(2180)).ToString();
                    break;
                // Only one further number is decoded, through TryConvertHex, which needs an exact
                // buffer length. Any other unlisted type returns a flag with value still empty.
                default:
                    if (type != EmbeddedReader.ReadInt(2080))
                        return EmbeddedReader.ReadInt(2184) != 0;
                    return TryConvertHex(data, ref value);
            }
            return EmbeddedReader.ReadInt(2188) != 0;
        }

        /// <summary>
        /// Returns the text unchanged unless it parses as a number below a threshold from
        /// EmbeddedReader. Below that threshold, and for five specific type numbers, it round-trips
        /// the text through TryWriteValue and TryReadValue with fixed type numbers. The text
        /// therefore comes back in the form those types print.
        /// </summary>
        public string ConvertValue(string text, int type)
        {
            byte[] temp8 = null;
            string value = text;
            try
            {
                if (Convert.ToDouble(text) >= EmbeddedReader.ReadDouble(2192))
                {
                    return text;
                }
                // Matches on the distance from a base number. Distances 0 to 3 each pair one write
                // type with one read type, and one extra exact type number is handled in the
                // default branch. Any other type leaves the text unchanged.
                switch (type - EmbeddedReader.ReadInt(2200))
                {
                    case 2:
                        TryWriteValue(text, EmbeddedReader.ReadInt(2216), ref temp8);
                        TryReadValue(temp8, EmbeddedReader.ReadInt(2220), ref value);
                        break;
                    case 1:
                        TryWriteValue(text, EmbeddedReader.ReadInt(2224), ref temp8);
                        TryReadValue(temp8, EmbeddedReader.ReadInt(2228), ref value);
                        break;
                    case 3:
                        TryWriteValue(text, EmbeddedReader.ReadInt(2232), ref temp8);
                        TryReadValue(temp8, EmbeddedReader.ReadInt(2236), ref value);
                        break;
                    case 0:
                        TryWriteValue(text, EmbeddedReader.ReadInt(2240), ref temp8);
                        TryReadValue(temp8, EmbeddedReader.ReadInt(2244), ref value);
                        break;
                    // Only one exact type number is converted in this branch. Every other type
                    // falls out of the switch with value still equal to text.
                    default:
                        if (type == EmbeddedReader.ReadInt(2204))
                        {
                            TryWriteValue(text, EmbeddedReader.ReadInt(2208), ref temp8);
                            TryReadValue(temp8, EmbeddedReader.ReadInt(2212), ref value);
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
            // If TryWriteValue fails, temp8 stays null and TryReadValue throws on data.Length
            // before touching value, so the text comes back unchanged. If instead the decode
            // throws after TryReadValue has cleared value, an empty string is returned.
            return value;
        }

        /// <summary>
        /// Encodes text into a new byte array for the type. String types get zero-filled
        /// fixed-length buffers and skip byte-order handling. Numbers are parsed with the type's
        /// TryParse and laid out lowest byte first, then put into the configured order at the end.
        /// On a parse failure data is left as it was and a flag is returned.
        /// </summary>
        public bool TryWriteValue(string value, int type, ref byte[] data)
        {
            // Type numbers inside this half-open range are fixed-length text. The buffer length is
            // the type number minus a constant, and the method returns without reaching the
            // reversal block.
            if (type > EmbeddedReader.ReadInt(2248))
            {
                if (type <= EmbeddedReader.ReadInt(2252))
                {
                    byte[] temp8 = Encoding.ASCII.GetBytes(value);
                    // Characters beyond the buffer length are dropped and unused positions stay
                    // zero. Encoding.ASCII turns any non-ASCII character into '?'.
                    data = new byte[type - EmbeddedReader.ReadInt(2256)];
                    for (int i = EmbeddedReader.ReadInt(2260); i < data.Length; i += EmbeddedReader.ReadInt(2264))
                    {
                        if (temp8.Length > i)
                        {
                            data[i] = temp8[i];
                        }
                    }
                    return EmbeddedReader.ReadInt(2268) != 0;
                }
            }
            // One more exact type number is fixed-length text with its own buffer size. It also
            // writes one set byte value at a position counted back from the end, overwriting
            // whatever character was copied there.
            if (type == EmbeddedReader.ReadInt(2272))
            {
                byte[] temp8 = Encoding.ASCII.GetBytes(value);
                data = new byte[EmbeddedReader.ReadInt(2276)];
                for (int i = EmbeddedReader.ReadInt(2280); i < data.Length; i += EmbeddedReader.ReadInt(2284))
                {
                    if (temp8.Length > i)
                    {
                        data[i] = temp8[i];
                    }
                }
                data[data.Length - EmbeddedReader.ReadInt(2288)] = (byte)EmbeddedReader.ReadInt(2292);
                return EmbeddedReader.ReadInt(2296) != 0;
            }
            // Every numeric case below uses the same pattern. TryParse runs under the current
            // culture, the target array is sized from EmbeddedReader, and byte i takes the value
            // shifted right by a step times i. The i == 0 branch equals a shift of zero.
            switch (type)
            {
                // Types 1, 17, 12 and 6 accept 0 to 255. Text like 256 or -1 fails byte.TryParse
                // and returns the failure flag without replacing data.
                case 1:
                {
                    byte unsignedChar8 = (byte)EmbeddedReader.ReadInt(2304);
                    if (byte.TryParse(value, out unsignedChar8))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2308)];
                        data[EmbeddedReader.ReadInt(2312)] = unsignedChar8;
                        break;
                    }
                    return EmbeddedReader.ReadInt(2316) != 0;
                }
                case 17:
                {
                    byte unsignedChar8 = (byte)EmbeddedReader.ReadInt(2320);
                    if (byte.TryParse(value, out unsignedChar8))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2324)];
                        data[EmbeddedReader.ReadInt(2328)] = unsignedChar8;
                        break;
                    }
                    return EmbeddedReader.ReadInt(2332) != 0;
                }
                // Types 13, 15, 20, 14 and 9 all parse as ulong, so negative text such as -5 fails
                // for them.
                case 13:
                {
                    ulong unsigned64 = (ulong)EmbeddedReader.ReadInt(2336);
                    if (ulong.TryParse(value, out unsigned64))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2340)];
                        for (int i = EmbeddedReader.ReadInt(2344); i < data.Length; i += EmbeddedReader.ReadInt(2356))
                        {
                            if (i == 0)
                                data[i] = (byte)unsigned64;
                            else
                                data[i] = (byte)(unsigned64 >> (EmbeddedReader.ReadInt(2348) * i));
                        }
                        break;
                    }
                    return EmbeddedReader.ReadInt(2360) != 0;
                }
                case 15:
                {
                    ulong unsigned64 = (ulong)EmbeddedReader.ReadInt(2364);
                    if (ulong.TryParse(value, out unsigned64))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2368)];
                        for (int i = EmbeddedReader.ReadInt(2372); i < data.Length; i += EmbeddedReader.ReadInt(2384))
                        {
                            if (i == 0)
                                data[i] = (byte)unsigned64;
                            else
                                data[i] = (byte)(unsigned64 >> (EmbeddedReader.ReadInt(2376) * i));
                        }
                        break;
                    }
                    return EmbeddedReader.ReadInt(2388) != 0;
                }
                // For text 258, index 0 gets (byte)258, which is 2. The later bytes take the
                // higher bits according to the shift step. A negative int fills the upper bytes
                // with its sign bits, because >> on int is arithmetic.
                case 4:
                {
                    int integer32 = EmbeddedReader.ReadInt(2392);
                    if (int.TryParse(value, out integer32))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2396)];
                        for (int i = EmbeddedReader.ReadInt(2400); i < data.Length; i += EmbeddedReader.ReadInt(2412))
                        {
                            if (i == 0)
                                data[i] = (byte)integer32;
                            else
                                data[i] = (byte)(integer32 >> (EmbeddedReader.ReadInt(2404) * i));
                        }
                        break;
                    }
                    return EmbeddedReader.ReadInt(2416) != 0;
                }
                case 19:
                {
                    uint unsignedInt32 = (uint)EmbeddedReader.ReadInt(2420);
                    if (uint.TryParse(value, out unsignedInt32))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2424)];
                        for (int i = EmbeddedReader.ReadInt(2428); i < data.Length; i += EmbeddedReader.ReadInt(2440))
                        {
                            if (i == 0)
                                data[i] = (byte)unsignedInt32;
                            else
                                data[i] = (byte)(unsignedInt32 >> (EmbeddedReader.ReadInt(2432) * i));
                        }
                        break;
                    }
                    return EmbeddedReader.ReadInt(2444) != 0;
                }
                case 3:
                {
                    short integer16 = (short)EmbeddedReader.ReadInt(2448);
                    if (short.TryParse(value, out integer16))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2452)];
                        for (int i = EmbeddedReader.ReadInt(2456); i < data.Length; i += EmbeddedReader.ReadInt(2468))
                        {
                            if (i == 0)
                                data[i] = (byte)integer16;
                            else
                                data[i] = (byte)(integer16 >> (EmbeddedReader.ReadInt(2460) * i));
                        }
                        break;
                    }
                    return EmbeddedReader.ReadInt(2472) != 0;
                }
                // Types 5 and 11 parse as long. Arithmetic shifts keep the sign in the upper bytes
                // in the same way as for int.
                case 5:
                {
                    long integer64 = EmbeddedReader.ReadInt(2476);
                    if (long.TryParse(value, out integer64))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2480)];
                        for (int i = EmbeddedReader.ReadInt(2484); i < data.Length; i += EmbeddedReader.ReadInt(2496))
                        {
                            if (i == 0)
                                data[i] = (byte)integer64;
                            else
                                data[i] = (byte)(integer64 >> (EmbeddedReader.ReadInt(2488) * i));
                        }
                        break;
                    }
                    return EmbeddedReader.ReadInt(2500) != 0;
                }
                case 11:
                {
                    long integer64 = EmbeddedReader.ReadInt(2504);
                    if (long.TryParse(value, out integer64))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2508)];
                        for (int i = EmbeddedReader.ReadInt(2512); i < data.Length; i += EmbeddedReader.ReadInt(2524))
                        {
                            if (i == 0)
                                data[i] = (byte)integer64;
                            else
                                data[i] = (byte)(integer64 >> (EmbeddedReader.ReadInt(2516) * i));
                        }
                        break;
                    }
                    return EmbeddedReader.ReadInt(2528) != 0;
                }
                case 20:
                {
                    ulong unsigned64 = (ulong)EmbeddedReader.ReadInt(2532);
                    if (ulong.TryParse(value, out unsigned64))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2536)];
                        for (int i = EmbeddedReader.ReadInt(2540); i < data.Length; i += EmbeddedReader.ReadInt(2552))
                        {
                            if (i == 0)
                                data[i] = (byte)unsigned64;
                            else
                                data[i] = (byte)(unsigned64 >> (EmbeddedReader.ReadInt(2544) * i));
                        }
                        break;
                    }
                    return EmbeddedReader.ReadInt(2556) != 0;
                }
                // Type 10 is parsed with int.TryParse here, so text with a fractional part fails
                // on this path.
                case 10:
                {
                    int integer32 = EmbeddedReader.ReadInt(2560);
                    if (int.TryParse(value, out integer32))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2564)];
                        for (int i = EmbeddedReader.ReadInt(2568); i < data.Length; i += EmbeddedReader.ReadInt(2580))
                        {
                            if (i == 0)
                                data[i] = (byte)integer32;
                            else
                                data[i] = (byte)(integer32 >> (EmbeddedReader.ReadInt(2572) * i));
                        }
                        break;
                    }
                    return EmbeddedReader.ReadInt(2584) != 0;
                }
                // Type 2 accepts -128 to 127. -1 is stored as the single byte 255 through the
                // unchecked cast, which TryReadValue turns back into -1.
                case 2:
                {
                    sbyte integerChar8 = (sbyte)EmbeddedReader.ReadInt(2588);
                    if (sbyte.TryParse(value, out integerChar8))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2592)];
                        data[EmbeddedReader.ReadInt(2596)] = (byte)integerChar8;
                        break;
                    }
                    return EmbeddedReader.ReadInt(2600) != 0;
                }
                // Text types return the raw ASCII bytes with no fixed length and skip the reversal
                // block, matching TryReadValue, which never reverses type 16.
                case 16:
                    data = Encoding.ASCII.GetBytes(value);
                    return true;
                case 12:
                {
                    byte unsignedChar8 = (byte)EmbeddedReader.ReadInt(2604);
                    if (byte.TryParse(value, out unsignedChar8))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2608)];
                        data[EmbeddedReader.ReadInt(2612)] = unsignedChar8;
                        break;
                    }
                    return EmbeddedReader.ReadInt(2616) != 0;
                }
                case 14:
                {
                    ulong unsigned64 = (ulong)EmbeddedReader.ReadInt(2620);
                    if (ulong.TryParse(value, out unsigned64))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2624)];
                        for (int i = EmbeddedReader.ReadInt(2628); i < data.Length; i += EmbeddedReader.ReadInt(2640))
                        {
                            if (i == 0)
                                data[i] = (byte)unsigned64;
                            else
                                data[i] = (byte)(unsigned64 >> (EmbeddedReader.ReadInt(2632) * i));
                        }
                        break;
                    }
                    return EmbeddedReader.ReadInt(2644) != 0;
                }
                case 8:
                {
                    uint unsignedInt32 = (uint)EmbeddedReader.ReadInt(2648);
                    if (uint.TryParse(value, out unsignedInt32))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2652)];
                        for (int i = EmbeddedReader.ReadInt(2656); i < data.Length; i += EmbeddedReader.ReadInt(2668))
                        {
                            if (i == 0)
                                data[i] = (byte)unsignedInt32;
                            else
                                data[i] = (byte)(unsignedInt32 >> (EmbeddedReader.ReadInt(2660) * i));
                        }
                        break;
                    }
                    return EmbeddedReader.ReadInt(2672) != 0;
                }
                case 7:
                {
                    ushort unsigned16 = (ushort)EmbeddedReader.ReadInt(2676);
                    if (ushort.TryParse(value, out unsigned16))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2680)];
                        for (int i = EmbeddedReader.ReadInt(2684); i < data.Length; i += EmbeddedReader.ReadInt(2696))
                        {
                            if (i == 0)
                                data[i] = (byte)unsigned16;
                            else
                                data[i] = (byte)(unsigned16 >> (EmbeddedReader.ReadInt(2688) * i));
                        }
                        break;
                    }
                    return EmbeddedReader.ReadInt(2700) != 0;
                }
                case 9:
                {
                    ulong unsigned64 = (ulong)EmbeddedReader.ReadInt(2704);
                    if (ulong.TryParse(value, out unsigned64))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2708)];
                        for (int i = EmbeddedReader.ReadInt(2712); i < data.Length; i += EmbeddedReader.ReadInt(2724))
                        {
                            if (i == 0)
                                data[i] = (byte)unsigned64;
                            else
                                data[i] = (byte)(unsigned64 >> (EmbeddedReader.ReadInt(2716) * i));
                        }
                        break;
                    }
                    return EmbeddedReader.ReadInt(2728) != 0;
                }
                // Type 0 is never encoded and returns a flag without assigning data.
                case 0:
                    return EmbeddedReader.ReadInt(2732) != 0;
                case 6:
                {
                    byte unsignedChar8 = (byte)EmbeddedReader.ReadInt(2736);
                    if (byte.TryParse(value, out unsignedChar8))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2740)];
                        data[EmbeddedReader.ReadInt(2744)] = unsignedChar8;
                        break;
                    }
                    return EmbeddedReader.ReadInt(2748) != 0;
                }
                case 18:
                {
                    ushort unsigned16 = (ushort)EmbeddedReader.ReadInt(2752);
                    if (ushort.TryParse(value, out unsigned16))
                    {
                        data = new byte[EmbeddedReader.ReadInt(2756)];
                        for (int i = EmbeddedReader.ReadInt(2760); i < data.Length; i += EmbeddedReader.ReadInt(2772))
                        {
                            if (i == 0)
                                data[i] = (byte)unsigned16;
                            else
                                data[i] = (byte)(unsigned16 >> (EmbeddedReader.ReadInt(2764) * i));
                        }
                        break;
                    }
                    return EmbeddedReader.ReadInt(2776) != 0;
                }
                // Only one extra type number is accepted here. Its bytes come from TryConvertHex,
                // which throws a wrapped exception on malformed text rather than returning false.
                // Any other unlisted type returns a flag.
                default:
                    if (type != EmbeddedReader.ReadInt(2300))
                        return EmbeddedReader.ReadInt(2784) != 0;
                    // Breaking here, instead of returning, lets these bytes pass through the
                    // reversal block, matching the reversal that TryReadValue applies before it
                    // calls TryConvertHex.
                    if (TryConvertHex(value, ref data))
                        break;
                    return EmbeddedReader.ReadInt(2780) != 0;
            }

            // Numbers were laid out lowest byte first. On a little-endian host with the flag
            // false, the array is reversed so that the highest byte comes first. With the flag
            // true the layout is kept as is.
            if (m_littleEndian)
            {
                if (!BitConverter.IsLittleEndian)
                {
                    Array.Reverse(data);
                }
            }
            else
            {
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(data);
                }
            }
            return EmbeddedReader.ReadInt(2788) != 0;
        }

        /// <summary>
        /// Parses text into a boxed value of the type's .NET type and reports rule failures through
        /// message. For most integer types, text with a decimal separator is rejected first, and
        /// for several unsigned types a leading negative marker is rejected too. result is assigned
        /// only on success, so on failure the caller's object stays as it was.
        /// </summary>
        public bool TryReadObject(int type, string value, ref object result, out string message)
        {
            message = string.Empty;
            switch (type)
            {
                // Types 1, 17, 6, 8, 7 and 9 run both HasDecimals and IsNegative before TryParse.
                // A parse failure that passes both checks returns the failure flag with message
                // still empty.
                case 1:
                {
                    if (HasDecimals(value))
                    {
                        message = EncodedStrings.ReadString(1982);
                        return EmbeddedReader.ReadInt(2796) != 0;
                    }
                    if (IsNegative(value))
                    {
                        message = EncodedStrings.ReadString(2033);
                        return EmbeddedReader.ReadInt(2800) != 0;
                    }
                    byte number;
                    if (byte.TryParse(value, out number))
                    {
                        result = number;
                        return EmbeddedReader.ReadInt(2804) != 0;
                    }
                    return EmbeddedReader.ReadInt(2808) != 0;
                }
                case 17:
                {
                    if (HasDecimals(value))
                    {
                        message = EncodedStrings.ReadString(1982);
                        return EmbeddedReader.ReadInt(2812) != 0;
                    }
                    if (IsNegative(value))
                    {
                        message = EncodedStrings.ReadString(2033);
                        return EmbeddedReader.ReadInt(2816) != 0;
                    }
                    byte number;
                    if (byte.TryParse(value, out number))
                    {
                        result = number;
                        return EmbeddedReader.ReadInt(2820) != 0;
                    }
                    return EmbeddedReader.ReadInt(2824) != 0;
                }
                // Types 13, 15, 12, 14 and 0 throw a plain Exception instead of returning a flag,
                // so callers must catch for these numbers.
                case 13:
                    throw new Exception(EncodedStrings.ReadString(2094));
                case 15:
                    throw new Exception(EncodedStrings.ReadString(2163));
                // Signed types run only the decimal check. The sign is left to int.TryParse, so -7
                // parses normally.
                case 4:
                {
                    if (HasDecimals(value))
                    {
                        message = EncodedStrings.ReadString(1982);
                        return EmbeddedReader.ReadInt(2828) != 0;
                    }
                    int number;
                    if (int.TryParse(value, out number))
                    {
                        result = number;
                        return EmbeddedReader.ReadInt(2832) != 0;
                    }
                    return EmbeddedReader.ReadInt(2836) != 0;
                }
                // Type 19 has no negative check. Text such as -5 fails in uint.TryParse and
                // returns the failure flag with message empty. Types 20 and 18 behave the same
                // way.
                case 19:
                {
                    if (HasDecimals(value))
                    {
                        message = EncodedStrings.ReadString(1982);
                        return EmbeddedReader.ReadInt(2840) != 0;
                    }
                    uint number;
                    if (uint.TryParse(value, out number))
                    {
                        result = number;
                        return EmbeddedReader.ReadInt(2844) != 0;
                    }
                    return EmbeddedReader.ReadInt(2848) != 0;
                }
                case 3:
                {
                    if (HasDecimals(value))
                    {
                        message = EncodedStrings.ReadString(1982);
                        return EmbeddedReader.ReadInt(2852) != 0;
                    }
                    short number;
                    if (short.TryParse(value, out number))
                    {
                        result = number;
                        return EmbeddedReader.ReadInt(2856) != 0;
                    }
                    return EmbeddedReader.ReadInt(2860) != 0;
                }
                case 5:
                {
                    if (HasDecimals(value))
                    {
                        message = EncodedStrings.ReadString(1982);
                        return EmbeddedReader.ReadInt(2864) != 0;
                    }
                    long number;
                    if (long.TryParse(value, out number))
                    {
                        result = number;
                        return EmbeddedReader.ReadInt(2868) != 0;
                    }
                    return EmbeddedReader.ReadInt(2872) != 0;
                }
                case 11:
                {
                    if (HasDecimals(value))
                    {
                        message = EncodedStrings.ReadString(1982);
                        return EmbeddedReader.ReadInt(2876) != 0;
                    }
                    long number;
                    if (long.TryParse(value, out number))
                    {
                        result = number;
                        return EmbeddedReader.ReadInt(2880) != 0;
                    }
                    return EmbeddedReader.ReadInt(2884) != 0;
                }
                case 20:
                {
                    if (HasDecimals(value))
                    {
                        message = EncodedStrings.ReadString(1982);
                        return EmbeddedReader.ReadInt(2888) != 0;
                    }
                    ulong number;
                    if (ulong.TryParse(value, out number))
                    {
                        result = number;
                        return EmbeddedReader.ReadInt(2892) != 0;
                    }
                    return EmbeddedReader.ReadInt(2896) != 0;
                }
                // Type 10 skips the decimal check and parses as float with the current culture, so
                // 1.5 is accepted here even though TryWriteValue rejects it for the same type.
                case 10:
                {
                    float number;
                    if (float.TryParse(value, out number))
                    {
                        result = number;
                        return EmbeddedReader.ReadInt(2900) != 0;
                    }
                    return EmbeddedReader.ReadInt(2904) != 0;
                }
                case 2:
                {
                    if (HasDecimals(value))
                    {
                        message = EncodedStrings.ReadString(1982);
                        return EmbeddedReader.ReadInt(2908) != 0;
                    }
                    sbyte number;
                    if (sbyte.TryParse(value, out number))
                    {
                        result = number;
                        return EmbeddedReader.ReadInt(2912) != 0;
                    }
                    return EmbeddedReader.ReadInt(2916) != 0;
                }
                // Type 16 produces no object. It leaves result untouched and falls through to the
                // shared return flag at the end.
                case 16:
                    break;
                case 12:
                    throw new Exception(EncodedStrings.ReadString(2250));
                case 14:
                    throw new Exception(EncodedStrings.ReadString(2319));
                case 8:
                {
                    if (HasDecimals(value))
                    {
                        message = EncodedStrings.ReadString(1982);
                        return EmbeddedReader.ReadInt(2924) != 0;
                    }
                    if (IsNegative(value))
                    {
                        message = EncodedStrings.ReadString(2033);
                        return EmbeddedReader.ReadInt(2928) != 0;
                    }
                    uint number;
                    if (uint.TryParse(value, out number))
                    {
                        result = number;
                        return EmbeddedReader.ReadInt(2932) != 0;
                    }
                    return EmbeddedReader.ReadInt(2936) != 0;
                }
                case 7:
                {
                    if (HasDecimals(value))
                    {
                        message = EncodedStrings.ReadString(1982);
                        return EmbeddedReader.ReadInt(2940) != 0;
                    }
                    if (IsNegative(value))
                    {
                        message = EncodedStrings.ReadString(2033);
                        return EmbeddedReader.ReadInt(2944) != 0;
                    }
                    ushort number;
                    if (ushort.TryParse(value, out number))
                    {
                        result = number;
                        return EmbeddedReader.ReadInt(2948) != 0;
                    }
                    return EmbeddedReader.ReadInt(2952) != 0;
                }
                case 9:
                {
                    if (HasDecimals(value))
                    {
                        message = EncodedStrings.ReadString(1982);
                        return EmbeddedReader.ReadInt(2956) != 0;
                    }
                    if (IsNegative(value))
                    {
                        message = EncodedStrings.ReadString(2033);
                        return EmbeddedReader.ReadInt(2960) != 0;
                    }
                    ulong number;
                    if (ulong.TryParse(value, out number))
                    {
                        result = number;
                        return EmbeddedReader.ReadInt(2964) != 0;
                    }
                    return EmbeddedReader.ReadInt(2968) != 0;
                }
                case 0:
                    throw new Exception(EncodedStrings.ReadString(2402));
                case 6:
                {
                    if (HasDecimals(value))
                    {
                        message = EncodedStrings.ReadString(1982);
                        return EmbeddedReader.ReadInt(2972) != 0;
                    }
                    if (IsNegative(value))
                    {
                        message = EncodedStrings.ReadString(2033);
                        return EmbeddedReader.ReadInt(2976) != 0;
                    }
                    byte number;
                    if (byte.TryParse(value, out number))
                    {
                        result = number;
                        return EmbeddedReader.ReadInt(2980) != 0;
                    }
                    return EmbeddedReader.ReadInt(2984) != 0;
                }
                case 18:
                {
                    if (HasDecimals(value))
                    {
                        message = EncodedStrings.ReadString(1982);
                        return EmbeddedReader.ReadInt(2988) != 0;
                    }
                    ushort number;
                    if (ushort.TryParse(value, out number))
                    {
                        result = number;
                        return EmbeddedReader.ReadInt(2992) != 0;
                    }
                    return EmbeddedReader.ReadInt(2996) != 0;
                }
                // One extra type number also falls through to the shared return without setting
                // result. Any other unlisted number throws.
                default:
                    if (type != EmbeddedReader.ReadInt(2792))
                        throw new Exception(EncodedStrings.ReadString(2477));
                    break;
            }
            // Reached only by type 16 and by that extra type number.
            return EmbeddedReader.ReadInt(2920) != 0;
        }

        /// <summary>
        /// Both ranges are inclusive at both ends. A number inside either one returns the first or
        /// the second flag respectively, and anything outside both returns a third.
        /// </summary>
        public bool IsSpecialType(int type)
        {
            if (type >= EmbeddedReader.ReadInt(3000))
            {
                if (type <= EmbeddedReader.ReadInt(3004))
                    return EmbeddedReader.ReadInt(3008) != 0;
            }
            if (type >= EmbeddedReader.ReadInt(3012) && type <= EmbeddedReader.ReadInt(3016))
                return EmbeddedReader.ReadInt(3020) != 0;
            return EmbeddedReader.ReadInt(3024) != 0;
        }

        /// <summary>
        /// Matches two exact numbers or a range that excludes its lower bound and includes its
        /// upper bound.
        /// </summary>
        public bool IsBooleanType(int type)
        {
            if (type == EmbeddedReader.ReadInt(3028) ||
                type == EmbeddedReader.ReadInt(3032) ||
                (type > EmbeddedReader.ReadInt(3036) && type <= EmbeddedReader.ReadInt(3040)))
                return EmbeddedReader.ReadInt(3044) != 0;
            return EmbeddedReader.ReadInt(3048) != 0;
        }

        /// <summary>
        /// Treats value as a count of days, with fractions, from a base date and time built from
        /// six ints. It formats the result with a pattern from EncodedStrings under the current
        /// culture.
        /// </summary>
        public string FormatDate(double value)
        {
            DateTime start = new DateTime(EmbeddedReader.ReadInt(3052), EmbeddedReader.ReadInt(3056), EmbeddedReader.ReadInt(3060), EmbeddedReader.ReadInt(3064), EmbeddedReader.ReadInt(3068), EmbeddedReader.ReadInt(3072));
            // AddDays rounds to the nearest millisecond and throws ArgumentOutOfRangeException
            // when the result falls outside the DateTime range.
            DateTime date = start.AddDays(value);
            return date.ToString(EncodedStrings.ReadString(2532));
        }

        /// <summary>
        /// Inverse direction: parses text and returns the fractional days since a base DateTime.
        /// That base is built from its own six EmbeddedReader slots, separate from the ones
        /// FormatDate uses.
        /// </summary>
        public double GetOADate(string text)
        {
            // DateTime.Parse uses the current culture and throws FormatException for text it
            // cannot read. Nothing here catches that.
            DateTime date = DateTime.Parse(text);
            TimeSpan span = date - new DateTime(EmbeddedReader.ReadInt(3076), EmbeddedReader.ReadInt(3080), EmbeddedReader.ReadInt(3084), EmbeddedReader.ReadInt(3088), EmbeddedReader.ReadInt(3092), EmbeddedReader.ReadInt(3096));
            return span.TotalDays;
        }

        /// <summary>
        /// Removes every occurrence of the marker string, sizes the output by dividing the
        /// remaining length by a constant, and parses each fixed-width slice into one byte. Any
        /// exception from parsing is rethrown as a new Exception that carries only the original
        /// message.
        /// </summary>
        private bool TryConvertHex(string text, ref byte[] data)
        {
            try
            {
                // Every occurrence is removed, not only a leading one, so the marker may appear
                // anywhere in the text.
                string value = text.Replace(EncodedStrings.ReadString(1839), "");
                // data is replaced here, before the length check, so even when the check fails the
                // caller's reference now points to the new, still-empty array.
                data = new byte[value.Length / EmbeddedReader.ReadInt(3100)];
                // The check is on the byte count, not on the character count. Integer division has
                // already dropped any leftover character.
                if ((data.Length % EmbeddedReader.ReadInt(3104)) != 0)
                {
                    return EmbeddedReader.ReadInt(3108) != 0;
                }
                for (int i = EmbeddedReader.ReadInt(3112); i < data.Length; i += EmbeddedReader.ReadInt(3128))
                {
                    // Each byte reads a slice whose start is the index times a constant, with the
                    // number style from EmbeddedReader. Bad characters make byte.Parse throw,
                    // which the catch wraps.
                    data[i] = byte.Parse(value.Substring(i * EmbeddedReader.ReadInt(3116), EmbeddedReader.ReadInt(3120)), (System.Globalization.NumberStyles)EmbeddedReader.ReadInt(3124));
                }
                return EmbeddedReader.ReadInt(3132) != 0;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Concat(EncodedStrings.ReadString(2535), ex.Message));
            }
        }

        /// <summary>
        /// Requires an exact byte count, turns each byte into text with a format string, then
        /// inserts the marker string at four positions. A buffer of any other length returns a flag
        /// and leaves text unchanged.
        /// </summary>
        private bool TryConvertHex(byte[] data, ref string text)
        {
            try
            {
                if (data.Length != EmbeddedReader.ReadInt(3136))
                {
                    return EmbeddedReader.ReadInt(3140) != 0;
                }
                text = string.Empty;
                for (int i = EmbeddedReader.ReadInt(3144); i < data.Length; i += EmbeddedReader.ReadInt(3148))
                {
                    // Builds the string by repeated Concat. That is quadratic in principle, but
                    // the exact-length check keeps the buffer short.
                    text = string.Concat(text, data[i].ToString(EncodedStrings.ReadString(2584)));
                }
                // The four inserts run in order and each shifts the characters after it. Every
                // later position therefore refers to the string after the earlier inserts, not to
                // the plain byte text.
                text = text.Insert(EmbeddedReader.ReadInt(3152), EncodedStrings.ReadString(1839));
                text = text.Insert(EmbeddedReader.ReadInt(3156), EncodedStrings.ReadString(1839));
                text = text.Insert(EmbeddedReader.ReadInt(3160), EncodedStrings.ReadString(1839));
                text = text.Insert(EmbeddedReader.ReadInt(3164), EncodedStrings.ReadString(1839));
                return EmbeddedReader.ReadInt(3168) != 0;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Concat(EncodedStrings.ReadString(2535), ex.Message));
            }
        }

        /// <summary>
        /// Changing this flag affects only later TryReadValue and TryWriteValue calls. Byte arrays
        /// produced before the change are not re-ordered.
        /// </summary>
        public bool LittleEndian
        {
            get { return m_littleEndian; }
            set { m_littleEndian = value; }
        }

        /// <summary>
        /// Plain record of one type's metadata, created only by Add. Its setters are public, so
        /// code inside the assembly can alter an entry that the lookups then return.
        /// </summary>
        [Serializable]
        internal class IECType
        {
            public IECType(IECDataTypes typeNumber, string name, int sizeInBytes, double min, double max)
            {
                TypeNumber = typeNumber;
                Name = name;
                SizeInBytes = sizeInBytes;
                Min = min;
                Max = max;
            }

            /// <summary>
            /// Compared with ordinal equality by the name lookups, so spelling and case must match
            /// exactly.
            /// </summary>
            public string Name { get; set; }
            public IECDataTypes TypeNumber { get; set; }
            public int SizeInBytes { get; set; }
            public double Min { get; set; }
            public double Max { get; set; }
        }
    }
}
