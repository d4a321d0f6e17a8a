/*
 * Static helpers for whole-file binary reads and writes, for listing files and subdirectories as
 * FileInfo and DirectoryInfo lists, and for wrapping a byte array in a stream. Each file method
 * opens its own stream and closes it in a finally block, so the handle is released even when a
 * read or write throws.
 */
namespace App
{
    public static class FileHelper
    {
        public static void WriteAllBytes(string path, byte[] bytes)
        {
            // FileMode.Create overwrites an existing file and truncates it to the new bytes.
            var stream = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            var writer = new System.IO.BinaryWriter(stream);
            try
            {
                writer.Write(bytes);
            }
            finally
            {
                writer.Close();
                stream.Close();
            }
        }
        
        public static byte[] ReadAllBytes(string path)
        {
            byte[] buffer;            var stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            try
            {
                var length = (int)stream.Length;
                buffer = new byte[length];
                int read;
                var offset = 0;
                // Read may return fewer bytes than requested, so the loop moves offset forward
                // until Read returns 0. That also happens once the buffer is full and the
                // requested count drops to 0.
                while ((read=stream.Read(buffer, offset, length - offset))>0)
                {
                    offset += read;
                }
            } 
            finally
            {
                stream.Close();
            }

            return buffer;
        }
        
        public static System.Collections.Generic.List<System.IO.FileInfo> GetFiles(string path, string pattern, System.IO.SearchOption option)
        {
            var directory = new System.IO.DirectoryInfo(path);
            // The caller's pattern is appended to a string from EncodedStrings before the search.
            return new System.Collections.Generic.List<System.IO.FileInfo>(directory.GetFiles(string.Concat(EncodedStrings.ReadString(108), pattern), option));
        }
        
        public static System.Collections.Generic.List<System.IO.DirectoryInfo> GetDirectories(string path)
        {
            var names = System.IO.Directory.GetDirectories(path);
            var directories = new System.Collections.Generic.List<System.IO.DirectoryInfo>();
            string name;
            var items = names;
            for (var i = 0; i < items.Length; i = i + 1)
            {
                name = items[i];
                directories.Add(new System.IO.DirectoryInfo(name));
            }

            return directories;
        }
        
        public static System.IO.Stream OpenMemoryStream(byte[] buffer)
        {
            // The stream uses the given array directly with a fixed capacity, so writes through it
            // change the caller's buffer.
            return new System.IO.MemoryStream(buffer);
        }
    }
}
