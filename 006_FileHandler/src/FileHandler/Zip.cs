using System.IO;
using System.IO.Compression;

namespace FileHandler
{
    /// <summary>
    /// Zip archives of a folder (.vcx packages, session files).
    /// </summary>
    public class Zip
    {
        public bool UnZip(string zipFilePath, string folderPath, bool overwrite)
        {
            ZipFile.ExtractToDirectory(zipFilePath, folderPath, overwrite);
            return true;
        }

        public bool CreateZip(string zipFilePath, string folderPath)
        {
            if (File.Exists(zipFilePath))
                File.Delete(zipFilePath);

            ZipFile.CreateFromDirectory(folderPath, zipFilePath);
            return true;
        }

        public bool GetFileFromZip(string zipFilePath, string fileName, out byte[] file)
        {
            file = null;
            using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
            {
                ZipArchiveEntry entry = archive.GetEntry(fileName);
                if (entry == null)
                    return false;

                using (Stream stream = entry.Open())
                using (MemoryStream memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    file = memory.ToArray();
                }
            }
            return true;
        }
    }
}
