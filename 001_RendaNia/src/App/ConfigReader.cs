using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace App
{
    /// <summary>
    /// Reads the numbers of the library from the embedded data file ConfigReader.txt (one "offset TAB value" per line).
    /// </summary>
    internal static class ConfigReader
    {
        private static readonly Dictionary<int, int> values = new Dictionary<int, int>();

        static ConfigReader()
        {
            using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("ConfigReader.txt")))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] fields = line.Split('\t');
                    values[int.Parse(fields[0])] = int.Parse(fields[1]);
                }
            }
        }

        internal static int Read(int offset)
        {
            return values[offset];
        }

        internal static int GetInt(int offset)
        {
            return values[offset];
        }
    }
}
