using System.Collections.Generic;
using System.Globalization;

namespace App
{
    /// <summary>
    /// The numbers of the program, by offset (ValueLookup.txt).
    /// </summary>
    internal static class ValueLookup
    {
        private static readonly Dictionary<int, string> Table = OffsetTable.Read("App.ValueLookup.txt");

        public static int Get(int offset)
        {
            return int.Parse(Table[offset], CultureInfo.InvariantCulture);
        }

        public static int GetValue(int offset)
        {
            return Get(offset);
        }

        public static int GetInt32(int offset)
        {
            return Get(offset);
        }

        public static double GetDouble(int offset)
        {
            return double.Parse(Table[offset], CultureInfo.InvariantCulture);
        }
    }
}
