using System.IO;

namespace App.Setup
{
    internal static class AssemblyKeyLoader
    {
        internal static byte[] DecryptPayload(int key, Stream stream) { using (MemoryStream m = new MemoryStream()) { stream.CopyTo(m); return m.ToArray(); } }
    }
}
