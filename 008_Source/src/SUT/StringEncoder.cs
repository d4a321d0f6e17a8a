using System.Text;

namespace App
{
    /// <summary>
    /// Encodes the texts the program keeps out of sight (the configuration date, the name of the configuration in
    /// appconf.bin). Letters are turned by 13 places and digits by 5, so the same call decodes what it encoded.
    /// </summary>
    internal static class StringEncoder
    {
        public static string Transform(string text)
        {
            StringBuilder result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c >= 'a' && c <= 'z')
                    result.Append((char)('a' + (c - 'a' + 13) % 26));
                else if (c >= 'A' && c <= 'Z')
                    result.Append((char)('A' + (c - 'A' + 13) % 26));
                else if (c >= '0' && c <= '9')
                    result.Append((char)('0' + (c - '0' + 5) % 10));
                else
                    result.Append(c);
            }
            return result.ToString();
        }
    }
}
