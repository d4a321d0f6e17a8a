using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace App
{
    /// <summary>
    /// Reads a table embedded in the program: one "offset&lt;TAB&gt;value" line per entry,
    /// the value escaped as a C# string (\n, \t, \\).
    /// </summary>
    internal static class OffsetTable
    {
        public static Dictionary<int, string> Read(string resourceName)
        {
            Dictionary<int, string> table = new Dictionary<int, string>();
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                    {
                        table[int.Parse(line.Substring(0, tab))] = Regex.Unescape(line.Substring(tab + 1));
                    }
                }
            }
            return table;
        }
    }
}
