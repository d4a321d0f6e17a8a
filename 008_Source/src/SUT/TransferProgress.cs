using System;

namespace App
{
    /// <summary>
    /// How the drive is reached: a serial port (Interface = port name, Channel or BaudRate the baud rate),
    /// or TCP (Interface = the drive's IP address, Port its TCP port)
    /// </summary>
    public class ConnectionSettings
    {
        private string _interface = string.Empty;
        private int _channel;
        private uint _port = 0xFF65;
        private uint _baudRate = 9600;
        private long _timeout = 4000;
        private string _comment = string.Empty;
        private int _retries;

        public string Interface
        {
            get { return _interface; }
            set { _interface = value; }
        }

        /// <summary>
        /// The baud rate chosen on the port page (0: BaudRate)
        /// </summary>
        public int Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        public uint Port
        {
            get { return _port; }
            set { _port = value; }
        }

        public uint BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }
        }

        /// <summary>
        /// Answer timeout of the drive in milliseconds
        /// </summary>
        public long Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }

        public string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        /// <summary>
        /// How often a file that failed is sent again
        /// </summary>
        public int Retries
        {
            get { return _retries; }
            set { _retries = value; }
        }
    }

    /// <summary>
    /// Progress of the module (folder) and of the file being sent; Busy with a maximum of 0 while connecting
    /// </summary>
    public class TransferProgress
    {
        private string _folderText = string.Empty;
        private double _folderMaximum;
        private double _folderValue;
        private bool _folderBusy;
        private string _fileText = string.Empty;
        private double _fileMaximum;
        private double _fileValue;
        private bool _fileBusy;

        public string FolderText
        {
            get { return _folderText; }
            set { _folderText = value; }
        }

        public double FolderMaximum
        {
            get { return _folderMaximum; }
            set { _folderMaximum = value; }
        }

        public double FolderValue
        {
            get { return _folderValue; }
            set { _folderValue = value; }
        }

        public bool FolderBusy
        {
            get { return _folderBusy; }
            set { _folderBusy = value; }
        }

        public string FileText
        {
            get { return _fileText; }
            set { _fileText = value; }
        }

        public double FileMaximum
        {
            get { return _fileMaximum; }
            set { _fileMaximum = value; }
        }

        public double FileValue
        {
            get { return _fileValue; }
            set { _fileValue = value; }
        }

        public bool FileBusy
        {
            get { return _fileBusy; }
            set { _fileBusy = value; }
        }
    }
}
