/*
 * Static helpers for whole-file byte I/O and directory listing. SaveFile writes a byte array over
 * a file, ReadFile loads a whole file into memory, GetFiles and GetFolders list the contents of a
 * directory, and ConvertByteArrayToStream wraps bytes in a MemoryStream.
 */
using System.Collections.Generic;
using System.Linq;

using System.IO;

namespace FileHandler
{
    public static class FileReadWrite
    {
        public static void SaveFile(string filePath, byte[] file)
        {
            // FileMode.Create replaces any existing file, so the written bytes become its entire
            // content.
            FileStream lfile_stream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            BinaryWriter lbinary_writer = new BinaryWriter(lfile_stream);

            try
            {
                lbinary_writer.Write(file);
            }

            finally
            {
                // Closing in finally releases the file even when Write throws.
                lbinary_writer.Close();
                lfile_stream.Close();
            }
        }

        public static byte[] ReadFile(string filePath)
        {
            byte[] buffer;
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);

            try
            {
                int length = (int)fs.Length;
                buffer = new byte[length];
                int count;
                int sum = 0;

                // Stream.Read may return fewer bytes than asked for, so reading repeats at the
                // next offset until it returns 0.
                while ((count = fs.Read(buffer, sum, length - sum)) > 0)
                    sum += count;
            }

            finally
            {
                fs.Close();
            }

            return buffer;
        }

        public static List<System.IO.FileInfo> GetFiles(string folderPath,string extension)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(folderPath);

            // Searches all subdirectories for names matching "*" plus the extension, for example
            // "*.vbn".
            return dirInfo.GetFiles(string.Format("*{0}",extension), SearchOption.AllDirectories).ToList();
        }

        public static List<DirectoryInfo> GetFolders(string folderPath)
        {
            // Lists only the immediate subdirectories, not nested ones.
            string[] folderstrings = Directory.GetDirectories(folderPath);

            List<DirectoryInfo> folders = new List<DirectoryInfo>();

            foreach (string folder in folderstrings)
            {
                folders.Add(new DirectoryInfo(folder));
            }
            return folders;
        }

        public static System.IO.Stream ConvertByteArrayToStream(byte[] bytes)
        {
            return new MemoryStream(bytes);
        }
    }
}
