using System.IO;

namespace App
{
    /// <summary>
    /// Reads the configuration out of appconf.bin, a zip archive that holds it under an encoded name.
    /// </summary>
    internal class XmlFileReader
    {
        private readonly string _entryName;
        private Stream _stream;

        public XmlFileReader(string entryName)
        {
            _entryName = entryName;
        }

        public Stream Read(string path)
        {
            byte[] content;
            if (!new FileHandler.Zip().GetFileFromZip(path, _entryName, out content))
            {
                throw new FileNotFoundException(_entryName, path);
            }
            _stream = new MemoryStream(content);
            return _stream;
        }

        public void Close()
        {
            _stream.Close();
        }
    }
}
