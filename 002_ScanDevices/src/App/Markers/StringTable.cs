/*
 * Reads length-prefixed strings out of a byte payload that its static constructor loads once, the
 * same way PayloadReader loads its own payload. ReadString uses the same 1-, 2- or 4-byte length
 * prefix as PayloadReader.ReadBytesInto.
 */
namespace App.Markers
{
    internal class StringTable
    {
        internal static readonly byte[] payload;
        static StringTable()
        {
            if (payload == null)
            {
                string name = "RGV2aWNlU2NhbiQ=";
                var nameBytes = c0a9287c302fce3b059b6ff20198dd740.c5a810c7198bf5915383ccae1370b8d23(name);
                name = SharedMarker135.c4a25a13d76aa32c29772da3152a7a156(SharedMarker126.c5a810c7198bf5915383ccae1370b8d23(), nameBytes, 0, nameBytes.Length);
                var stream = SharedMarker084.c4a25a13d76aa32c29772da3152a7a156(SharedMarker010.c5a810c7198bf5915383ccae1370b8d23(), name);
                payload = c84c19cbf04898faa11372eff79ab9f69.cd41b926ac2e710c49c1cc23d0b630762(0, stream);
            }
        }

        /// <summary>
        /// Reads the prefix at offset to get the length and the start of the data. A zero length
        /// returns string.Empty without decoding anything.
        /// </summary>
        internal static string ReadString(int offset)
        {
            int length = 0;
            if ((payload[offset] & 128) == 0)
            {
                length = (int)payload[offset];
                offset++;
            }
            else if ((payload[offset] & 64) == 0)
            {
                length = (int)(payload[offset] & -129) << 8;
                length |= payload[offset + 1];
                offset += 2;
            }
            else
            {
                length = (int)(payload[offset] & -193) << 24;
                length |= (int)payload[offset + 1] << 16;
                length |= (int)payload[offset + 2] << 8;
                length |= payload[offset + 3];
                offset += 4;
            }
            if (length < 1)
            {
                return string.Empty;
            }
            // Decodes the length bytes that follow the prefix with the helper used to build the
            // name in the constructor, then passes the text through one more helper before
            // returning it.
            var text = SharedMarker135.c4a25a13d76aa32c29772da3152a7a156(SharedMarker067.c5a810c7198bf5915383ccae1370b8d23(), payload, offset, length);
            return InternalHolder21.c5a810c7198bf5915383ccae1370b8d23(text);
        }
    }
}
