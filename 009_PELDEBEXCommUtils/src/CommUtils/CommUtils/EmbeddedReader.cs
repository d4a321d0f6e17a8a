using System.Collections.Generic;
using System.Globalization;

namespace App
{
    /// <summary>
    /// The numbers of the comm utilities, by offset (EmbeddedReader.txt).
    /// </summary>
    internal static class EmbeddedReader
    {
        private static readonly Dictionary<int, string> Table = OffsetTable.Read("App.EmbeddedReader.txt");

        public static int ReadInt(int offset)
        {
            return int.Parse(Table[offset], CultureInfo.InvariantCulture);
        }

        public static double ReadDouble(int offset)
        {
            return double.Parse(Table[offset], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The texts of the comm utilities, by offset (EncodedStrings.txt).
    /// </summary>
    internal static class EncodedStrings
    {
        private static readonly Dictionary<int, string> Table = OffsetTable.Read("App.EncodedStrings.txt");

        public static string ReadString(int offset)
        {
            return Table[offset];
        }
    }
}
