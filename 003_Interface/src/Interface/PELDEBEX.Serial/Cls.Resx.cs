/*
 * Loads one embedded resource of the executing assembly into a byte array once, in the static
 * constructor, and serves strings from it by byte offset. Each entry is a variable-length byte
 * count followed by UTF-16 text; GetString decodes the count, reads the text and interns it, and
 * ReadErrorMessage forwards to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace App
{
    /// <summary>
    /// Reads the texts of the library from the embedded resource.
    /// </summary>
    internal class ResourceLookup
    {
        internal static readonly byte[] Data;

        static ResourceLookup()
        {
            if (Data == null)
            {
                // The resource name is stored as a Base64 literal and decoded to UTF-8 before the
                // lookup.
                string name = "VkZDLlNlcmlhbCQ=";
                byte[] bytes = Convert.FromBase64String(name);
                name = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
                using (MemoryStream buffer = new MemoryStream())
                {
                    stream.CopyTo(buffer);
                    Data = buffer.ToArray();
                }
            }
        }

        internal static string GetString(int offset)
        {
            int length;
            byte first = Data[offset];
            // Prefix forms: top bit clear gives a one-byte count (0x05 means 5); bits 10 give a
            // 15-bit count over two bytes (0x81 0x02 means 258); bits 11 give a 30-bit count over
            // four bytes.
            if ((first & 0x80) == 0)
            {
                length = first;
                offset += 1;
            }
            else if ((first & 0x40) == 0)
            {
                length = ((first & 0x7F) << 8) | Data[offset + 1];
                offset += 2;
            }
            else
            {
                length = ((first & 0x3F) << 24)
                    | (Data[offset + 1] << 16)
                    | (Data[offset + 2] << 8)
                    | Data[offset + 3];
                offset += 4;
            }

            if (length < 1)
                return string.Empty;

            // The count is in bytes, so a count of 258 yields 129 UTF-16 characters.
            string text = Encoding.Unicode.GetString(Data, offset, length);
            return string.Intern(text);
        }

        internal static string ReadErrorMessage(int offset)
        {
            return GetString(offset);
        }
    }
}
