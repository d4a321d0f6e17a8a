/*
 * Models a tree of named nodes, plus a leaf entry that carries several text fields and a block of
 * bytes read from a stream. PackageEntry stores its text arguments, then, while it is being
 * constructed, reads up to the given length from the stream through StreamFullReader, which closes
 * the stream once it is done. After that the bytes are available from Data with no further I/O.
 * Leaf entries refuse children by throwing from Attach.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace App
{
    public abstract class FileNode
    {
        /// <summary>
        /// Setting Parent does not add this node to the parent's Children; the two links are
        /// assigned independently.
        /// </summary>
        private FileNode _Parent = null;
        public FileNode Parent
        {
            get { return _Parent; }
            set { _Parent = value; }
        }

        public abstract void Attach(FileNode node);

        /// <summary>
        /// Children returns this same list instance, so callers can add or remove nodes on it
        /// directly without going through Attach.
        /// </summary>
        protected List<FileNode> childNodes = new List<FileNode>();
        public List<FileNode> Children
        {
            get { return childNodes; }
        }

        protected string nodeName = string.Empty;
        public string Name
        {
            get { return nodeName; }
            set { nodeName = value; }
        }
    }

    public class PackageEntry : FileNode
    {
        private byte[] _FileData = null;
        private Stream _InputStreamWithFileData = null;
        private int _FileDataLength = 0;

        private string _Header = string.Empty;
        private string _Footer = string.Empty;
        private string _Caption = string.Empty;
        private string _Description = string.Empty;
        private string _Copyright = string.Empty;
        private string _Location = string.Empty;

        /// <summary>
        /// Ctor for package entry
        /// </summary>
        /// <param name="Name">name of node to be shown</param>
        /// <param name="InputStreamWithFileData">input stream holding the file data</param>
        /// <param name="FileDataLength">length of file data</param>
        public PackageEntry(string Name, string Header, string Footer, string Caption, string Description, string Copyright, string Location, Stream InputStreamWithFileData, int FileDataLength)
        {
            this.nodeName = Name;
            this._Header = Header;
            this._Footer = Footer;
            this._Caption = Caption;
            this._Description = Description;
            this._Copyright = Copyright;
            this._Location = Location;

            this._InputStreamWithFileData = InputStreamWithFileData;
            this._FileDataLength = FileDataLength;

            // This must run after the stream and length fields are assigned, because LoadFileData
            // reads both; the stream is consumed and closed here.
            this._FileData = this.LoadFileData();
        }

        public override void Attach(FileNode node)
        {
            // A package entry is a leaf, so it never accepts child nodes.
            throw new NotSupportedException();
        }

        /// <summary>
        /// reads the file data from the input stream
        /// </summary>
        private byte[] LoadFileData()
        {
            if (this._FileData == null)
            {
                // A zero length skips reading and leaves Data null, and in that case the stream is
                // not closed.
                if (this._FileDataLength == 0)
                    return null;

                StreamFullReader reader = new StreamFullReader();
                this._FileData = reader.ReadExactly(this._InputStreamWithFileData, this._FileDataLength);
            }
            return this._FileData;
        }

        public string Header
        {
            get { return _Header; }
        }

        public string Footer
        {
            get { return _Footer; }
        }

        public string Caption
        {
            get { return _Caption; }
        }

        public string Description
        {
            get { return _Description; }
        }

        public string Copyright
        {
            get { return _Copyright; }
        }

        public string Location
        {
            get { return _Location; }
        }

        /// <summary>
        /// Fileentry Data (readonly)
        /// </summary>
        public byte[] Data
        {
            get { return _FileData; }
        }
    }

    internal class StreamFullReader
    {
        public byte[] ReadExactly(Stream InputStream, int Length)
        {
            // Requests longer than the limit returned by SettingsReader are refused before any
            // buffer is allocated.
            if (Length > SettingsReader.GetInt32(712))
                throw new ArgumentOutOfRangeException("Length");

            byte[] buffer = new byte[Length];
            int offset = 0;
            int read = 0;
            // Stream.Read may return fewer bytes than requested, so reading repeats until the
            // buffer is full or Read returns 0 at the end of the stream.
            while (offset < buffer.Length && (read = InputStream.Read(buffer, offset, buffer.Length - offset)) >= 1)
            {
                offset += read;
            }

            // If the stream ended early, the result is trimmed: asking for 100 bytes from a stream
            // holding 60 returns a 60-byte array rather than a 100-byte one padded with zeros.
            if (offset < buffer.Length)
            {
                byte[] shortened = new byte[offset];
                Array.Copy(buffer, shortened, shortened.Length);
                buffer = shortened;
            }

            // The reader closes the stream it was given, so the caller must not use that stream
            // afterwards.
            InputStream.Close();
            return buffer;
        }
    }
}
