using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// The numbers of the library, by offset (ConfigReader.txt).
    /// </summary>
    internal static class ConfigReader
    {
        private static readonly Dictionary<int, string> values = OffsetTable.Read("ConfigReader.txt");

        internal static int Read(int offset)
        {
            return int.Parse(values[offset]);
        }

        internal static int GetInt(int offset)
        {
            return int.Parse(values[offset]);
        }

        internal static int GetValue(int offset)
        {
            return int.Parse(values[offset]);
        }
    }
}
