/*
 * Looks up a device in the registry and loads the numbers that drive that lookup. FindDeviceValue
 * walks the subkeys of a path under Registry.LocalMachine and remembers a value from any subkey
 * that has a value named matchValueName. It returns that value once a value in the subkey's child
 * key matches the device name. The key paths and names come from StringTable, and the loop bounds
 * and steps come from PayloadReader. Both classes fill their byte payloads in static constructors,
 * so these run before FindDeviceValue does its first read.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace App.Markers
{
    public static class DriveLookup
    {
        /// <summary>
        /// The three names are read from StringTable once, when this class is initialised, and
        /// never change after that.
        /// </summary>
        private static string rootKeyPath = StringTable.ReadString(2734);
        private static string childKeyName = StringTable.ReadString(2817);
        /// <summary>
        /// These two path fields are static, so every call and every caller shares them; each
        /// subkey visited overwrites both.
        /// </summary>
        private static string currentKeyPath = string.Empty;
        private static string childKeyPath = string.Empty;
        private static string matchValueName = StringTable.ReadString(2852);
        /// <summary>
        /// Returns the remembered value, or "" in any of three cases: the root key comes back null,
        /// it has fewer subkeys than the threshold, or no child value matches deviceName.
        /// </summary>
        public static string FindDeviceValue(string deviceName)
        {
            string result = string.Empty;
            var key = SharedMarker109.c4a25a13d76aa32c29772da3152a7a156(Microsoft.Win32.Registry.LocalMachine, rootKeyPath);
            if (key != null)
            {
                var subKeyNames = SharedMarker041.c4a25a13d76aa32c29772da3152a7a156(key);
                // The threshold is read from the payload, so a root key with too few subkeys skips
                // the whole search.
                if (subKeyNames.Length >= PayloadReader.ReadInt32(640))
                {
                    string[] keyNames = subKeyNames;
                    for (int keyIndex = PayloadReader.ReadInt32(644); keyIndex < keyNames.Length; keyIndex += PayloadReader.ReadInt32(664))
                    {
                        string subKeyName = keyNames[keyIndex];
                        currentKeyPath = SharedMarker089.c5a810c7198bf5915383ccae1370b8d23(rootKeyPath, subKeyName);
                        key = SharedMarker109.c4a25a13d76aa32c29772da3152a7a156(Microsoft.Win32.Registry.LocalMachine, currentKeyPath);
                        var valueNames = SharedMarker078.c4a25a13d76aa32c29772da3152a7a156(key);
                        string[] names = valueNames;
                        int nameIndex;
                        for (nameIndex = PayloadReader.ReadInt32(648); nameIndex < names.Length; nameIndex += PayloadReader.ReadInt32(652))
                        {
                            string valueName = names[nameIndex];
                            if (c13cb842f2f54e1b57a592a56e18d9302.c5a810c7198bf5915383ccae1370b8d23(valueName, matchValueName))
                            {
                                // result is never reset between subkeys. If a subkey has no
                                // matching value name, it keeps the value found in an earlier
                                // subkey, or "" if none was found yet.
                                result = SharedMarker070.c4a25a13d76aa32c29772da3152a7a156(ProtectedHolder22.c4a25a13d76aa32c29772da3152a7a156(key, valueName, ""));
                            }
                        }
                        childKeyPath = SharedMarker089.c5a810c7198bf5915383ccae1370b8d23(currentKeyPath, childKeyName);
                        key = SharedMarker109.c4a25a13d76aa32c29772da3152a7a156(Microsoft.Win32.Registry.LocalMachine, childKeyPath);
                        // A subkey without the child key is skipped, but any result it set is kept
                        // for later subkeys.
                        if (key == null)
                        {
                            continue;
                        }
                        valueNames = SharedMarker078.c4a25a13d76aa32c29772da3152a7a156(key);
                        childKeyPath = SharedMarker089.c5a810c7198bf5915383ccae1370b8d23(currentKeyPath, childKeyName);
                        key = SharedMarker109.c4a25a13d76aa32c29772da3152a7a156(Microsoft.Win32.Registry.LocalMachine, childKeyPath);
                        valueNames = SharedMarker078.c4a25a13d76aa32c29772da3152a7a156(key);
                        string[] childNames = valueNames;
                        for (int childIndex = PayloadReader.ReadInt32(656); childIndex < childNames.Length; childIndex += PayloadReader.ReadInt32(660))
                        {
                            var childValueName = childNames[childIndex];
                            var childValue = SharedMarker070.c4a25a13d76aa32c29772da3152a7a156(ProtectedHolder22.c4a25a13d76aa32c29772da3152a7a156(key, childValueName, ""));
                            // The first child value the helper accepts against deviceName ends the
                            // search and returns result as it stands at that moment.
                            if (SharedMarker016.c4a25a13d76aa32c29772da3152a7a156(childValue, deviceName))
                            {
                                var found = result;
                                return found;
                            }
                        }
                    }
                }
            }

            return "";
        }
    }
    internal class PayloadReader
    {
        internal static readonly byte[] payload;
        internal readonly int reserved;
        /// <summary>
        /// Builds a name from an embedded string through helpers, gets a stream for that name, and
        /// reads the stream into payload once for the whole process.
        /// </summary>
        static PayloadReader()
        {
            if (payload == null)
            {
                string name = "RGV2aWNlU2NhbiU=";
                var nameBytes = c0a9287c302fce3b059b6ff20198dd740.c5a810c7198bf5915383ccae1370b8d23(name);
                name = SharedMarker135.c4a25a13d76aa32c29772da3152a7a156(SharedMarker126.c5a810c7198bf5915383ccae1370b8d23(), nameBytes, 0, nameBytes.Length);
                var stream = SharedMarker084.c4a25a13d76aa32c29772da3152a7a156(SharedMarker010.c5a810c7198bf5915383ccae1370b8d23(), name);
                payload = c84c19cbf04898faa11372eff79ab9f69.cd41b926ac2e710c49c1cc23d0b630762(0, stream);
            }
        }
        public PayloadReader()
        {
        }
        /// <summary>
        /// ReadInt32, ReadInt64, ReadSingle and ReadDouble each read their value from payload at
        /// the given byte offset.
        /// </summary>
        internal static int ReadInt32(int offset)
        {
            return c1730a62ea606bc566fbe71aa5e483e30.c5a810c7198bf5915383ccae1370b8d23(payload, offset);
        }
        internal static long ReadInt64(int offset)
        {
            return SharedMarker017.c5a810c7198bf5915383ccae1370b8d23(payload, offset);
        }
        internal static float ReadSingle(int offset)
        {
            return SharedMarker119.c5a810c7198bf5915383ccae1370b8d23(payload, offset);
        }
        internal static double ReadDouble(int offset)
        {
            return InternalHolder07.c5a810c7198bf5915383ccae1370b8d23(payload, offset);
        }
        internal static void ReadBytesInto(Array destination, int offset)
        {
            int length = 0;
            // Reads a length prefix. If the top bit is clear, one byte holds a length of 0 to 127.
            // If the top bits are 10, two big-endian bytes hold 14 bits; for example 0x81 0x05
            // gives (0x01 << 8) | 0x05 = 261, and the data starts two bytes later. If the top bits
            // are 11, four bytes hold 30 bits.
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
            // A zero length leaves destination untouched.
            if (length < 1)
            {
                return;
            }
            c0d26a32745988593fe5683b83e977d80.c5a810c7198bf5915383ccae1370b8d23(payload, offset, destination, 0, length);
        }
    }
}
