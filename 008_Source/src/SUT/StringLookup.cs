using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// The texts of the program, by offset (StringLookup.txt).
    /// </summary>
    internal static class StringLookup
    {
        private static readonly Dictionary<int, string> Table = OffsetTable.Read("App.StringLookup.txt");

        public static string Get(int offset)
        {
            return Table[offset];
        }

        public static string GetString(int offset)
        {
            return Table[offset];
        }
    }
}
