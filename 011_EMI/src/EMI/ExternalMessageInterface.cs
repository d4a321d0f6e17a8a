using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using CommInterfaces;
using CommUtils;
using CommunicationMessage = HMI.HMIMessage;

namespace EMI
{
    /// <summary>
    /// This class provides abstracted methods of the ExternalMessageInterface (EMI) to be used via services.
    /// This interface allows external applications to send commands to access on the RCP program data residing on the nano.
    /// The file functions of this interface use the level ID 101.
    /// </summary>
    public class ExternalMessageInterface
    {
        #region Enums
        /// <summary>
        /// Types of errors which can occur
        /// </summary>
        public enum EMIErrorType
        {
            /// <summary>
            /// A warning, for example if the robot controller is unwilling to stop a currently running program
            /// while the EMI tries to open one.
            /// </summary>
            Warning,

            /// <summary>
            /// The request could not be completed, for examples timeouts and RC responses such as OR_FILESYSTEM_ERROR.
            /// </summary>
            Error,

            /// <summary>
            /// The operation completed, but additional information is available.
            /// </summary>
            Info
        }
        #endregion

        #region Events
        private EMIErrorEventHandler m_ErrorReceived;
        public delegate void EMIErrorEventHandler(object sender, string message, EMIErrorType type);
        public event EMIErrorEventHandler ErrorReceivedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_ErrorReceived = (EMIErrorEventHandler)System.Delegate.Combine(m_ErrorReceived, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_ErrorReceived = (EMIErrorEventHandler)System.Delegate.Remove(m_ErrorReceived, value);
            }
        }
        #endregion

        #region Variables
        private ICommunication m_Communication;
        private int m_TimeoutInMs = 4000;
        #endregion

        /// <summary>
        /// Constructor of the ExternalMessageInterface.
        /// </summary>
        /// <param name="communication">Communication protocol</param>
        public ExternalMessageInterface(ICommunication communication)  
        {
            if (communication != null)
            {
                m_Communication = communication;
            }
        }

        /// <summary>
        /// EMI open file method (opens a file with the given mode).
        /// </summary>
        /// <param name="mode">The file mode: 0 = create/write, 1 = read, 2 = create/append.</param>
        /// <param name="fileName">Name of the file (max. 255 chars).</param>
        /// <param name="handle">The resulting handle of the opened file in case OF_OK.</param>
        /// <param name="status">The resulting status (Systemenum opFileResult_C).</param>
        /// <returns>True if the request succeeded.</returns>
        public bool OpenFile(byte mode, string fileName, ref byte handle, ref byte status)
        {
            // check communication-object
            if (!CheckCommunication())
                return false;

            // create messages
            CommunicationMessage message = new CommunicationMessage();    // message to send
            CommunicationMessage answer = new CommunicationMessage();     // answered message
            List<byte> data = new List<byte>();

            // set up newlevel id
            int newLevelId = 101;                            // file level

            // ControllerFunctionCode
            data.Add(0x01);                                  // index 1 (fixed to 0x01)

            // mode
            data.Add(mode);                                  // index 2 (mode)

            // filename
            foreach (char character in fileName)
            {
                data.Add((byte)character);                   // index 3...(filename)
            }

            // add termination
            data.Add(0x00);

            // copy list in array
            byte[] dataCopy = new byte[data.Count];
            for (int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

            // set data field of message
            message.DataField = dataCopy;

            // send/receive
            int errorcode = m_Communication.SendWriteWithResponse(newLevelId, message, answer, m_TimeoutInMs);

            // check errorcode
            if (!HandleCommErrorcode(errorcode))
                return false;

            // check the ControllerFunctionCode and StatusByte
            if (answer.DataField[0] != 0x01)
                return false;

            // set handle and status
            status = answer.DataField[1];
            handle = answer.DataField[2];

            // handle the status and raises error if needed
            if (!HandleStatusByte(status))
                return false;

            return true;
        }

        /// <summary>
        /// EMI close file method (closes a currently open file).
        /// </summary>
        /// <param name="handle">The handle of the file to close in case OF_OK.</param>
        /// <returns>True if the request succeeded.</returns>
        public bool CloseFile(int handle)
        {
            // check communication-object
            if (!CheckCommunication())
                return false;

            // create messages
            CommunicationMessage message = new CommunicationMessage();    // message to send
            CommunicationMessage answer = new CommunicationMessage();     // answered message
            List<byte> data = new List<byte>();

            // set up newlevel id
            int newLevelId = 101;                      // file level

            // ControllerFunctionCode
            data.Add(0x02);                            // index 1 (fixed to 0x02)

            // handle
            data.Add((byte)handle);                    // index 2 (handle)

            // copy list in array
            byte[] dataCopy = new byte[data.Count];
            for (int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

            // set data field of message
            message.DataField = dataCopy;

            // send/receive
            int errorcode = m_Communication.SendWriteWithResponse(newLevelId, message, answer, m_TimeoutInMs);

            // check errorcode
            if (!HandleCommErrorcode(errorcode))
                return false;

            // check the ControllerFunctionCode and StatusByte
            if (answer.DataField[0] != 0x02)
                return false;

            // handle the status and raises error if needed
            if (!HandleStatusByte(answer.DataField[1]))
                return false;

            return true;
        }

        /// <summary>
        /// EMI read file method (reads from a currently open file).
        /// </summary>
        /// <param name="handle">The handle of the file to read in case OF_OK.</param>
        /// <param name="length">The number of bytes to read.</param>
        /// <param name="offset">The start address into the file.</param>
        /// <param name="data">The read data in case OF_OK.</param>
        /// <param name="status">The resulting status (Systemenum opFileResult_C).</param>
        /// <returns>True if the request succeeded.</returns>
        public bool ReadFile(int handle, int length, uint offset, ref byte[] data, ref byte status)
        {
            // check communication-object
            if (!CheckCommunication())
                return false;

            // create messages
            CommunicationMessage message = new CommunicationMessage();    // message to send
            CommunicationMessage answer = new CommunicationMessage();     // answered message
            List<byte> message_data = new List<byte>();
            
            // set up newlevel id
            int newLevelId = 101;                            // file level

            // ControllerFunctionCode
            message_data.Add(0x03);                          // index 1 (fixed to 0x03)

            // handle
            message_data.Add((byte)handle);                  // index 2 (handle)

            // length
            message_data.Add((byte)(length >> 8));           // index 3 (high-part of length)
            message_data.Add((byte)(length));                // index 4 (low-part of length)

            // offset
            message_data.Add((byte)(offset >> 24));          // index 5/6 (high-part of offset/length)
            message_data.Add((byte)(offset >> 16));          // index 7/8 (low-part of offset/length)
            message_data.Add((byte)(offset >> 8));           // index 9/10 (high-part of offset/length)
            message_data.Add((byte)(offset));                // index 11/12 (low-part of offset/length)

            // copy list in array
            byte[] dataCopy = new byte[message_data.Count];
            for (int j = 0; j < message_data.Count; ++j) dataCopy[j] = message_data[j];

            // set data field of message
            message.DataField = dataCopy;

            // send/receive
            int errorcode = m_Communication.SendReceive(newLevelId, message, answer, m_TimeoutInMs);

            // check errorcode
            if (!HandleCommErrorcode(errorcode))
                return false;

            // check the ControllerFunctionCode and StatusByte
            if (answer.DataField[0] != 0x03)
                return false;

            // set status
            status = answer.DataField[1];

            // set length
            int L = (answer.DataField[2] << 8) + answer.DataField[3];       // index 2/3 (read/write length in bytes)
            data = new byte[L];

            // check if offset matches
            int O = (answer.DataField[4] << 24) + (answer.DataField[5] << 16) + (answer.DataField[6] << 8) + answer.DataField[7];		// index 4/5/6/7 (address offset)
            if (O != offset)
                return false;

            // fill data
            for (int k = 0; k < L; k++)
                data[k] = answer.DataField[8 + k];

            // handle the status and raises error if needed
            if (!HandleStatusByte(answer.DataField[1]))
                return false;

            return true;
        }

        /// <summary>
        /// EMI write file method (writes to a currently open file).
        /// </summary>
        /// <param name="handle">The handle of the file to read in case OF_OK.</param>
        /// <param name="length">The number of bytes to write.</param>
        /// <param name="offset">The start address into the file.</param>
        /// <param name="data">The data to write in case OF_OK.</param>
        /// <param name="status">The resulting status (Systemenum opFileResult_C).</param>
        /// <returns>True if the request succeeded.</returns>
        public bool WriteFile(int handle, uint length, uint offset, byte[] data, ref byte status)
        {
            // check communication-object
            if (!CheckCommunication())
                return false;

            // create messages
            CommunicationMessage message = new CommunicationMessage();    // message to send
            CommunicationMessage answer = new CommunicationMessage();     // answered message
            List<byte> messageData = new List<byte>();

            // set up newlevel id
            int newLevelId = 101;                            // file level

            // ControllerFunctionCode
            messageData.Add(0x04);                           // index 1 (fixed to 0x04)

            // handle
            messageData.Add((byte)handle);                   // index 2 (handle)

            // length
            messageData.Add((byte)(length >> 8));            // index 3 (high-part of length)
            messageData.Add((byte)(length));                 // index 4 (low-part of length)

            // offset
            messageData.Add((byte)(offset >> 24));           // index 5/6 (high-part of offset/length)
            messageData.Add((byte)(offset >> 16));           // index 7/8 (low-part of offset/length)
            messageData.Add((byte)(offset >> 8));            // index 9/10 (high-part of offset/length)
            messageData.Add((byte)(offset));                 // index 11/12 (low-part of offset/length)

            // include data to write
            for (int j = 0; j < length; j++)
                messageData.Add(data[j]);                    // index 13..(657)

            // copy list in array
            byte[] dataCopy = new byte[messageData.Count];
            for (int j = 0; j < messageData.Count; ++j) dataCopy[j] = messageData[j];

            // set data field of message
            message.DataField = dataCopy;

            // send/receive
            int errorcode = m_Communication.SendWriteWithResponse(newLevelId, message, answer, m_TimeoutInMs);

            // check errorcode
            if (!HandleCommErrorcode(errorcode))
                return false;

            // check the ControllerFunctionCode and StatusByte
            if (answer.DataField[0] != 0x04)
                return false;

            // set status
            status = answer.DataField[1];

            // handle the status and raises error if needed
            if (!HandleStatusByte(answer.DataField[1]))
                return false;

            return true;
        }

        /// <summary>
        /// EMI delete file method (deletes a file on file system).
        /// </summary>
        /// <param name="fileName">The name of the file to delete (max. 255 chars).</param>
        /// <returns>True if the request succeeded.</returns>
        public bool DeleteFile(string fileName)
        {
            // check communication-object
            if (!CheckCommunication())
                return false;

            // create messages
            CommunicationMessage message = new CommunicationMessage();  // message to send
            CommunicationMessage answer = new CommunicationMessage();   // answered message
            List<byte> data = new List<byte>();

            // set up newlevel id
            int newLevelId = 101;                       // file level

            // ControllerFunctionCode
            data.Add(0x05);                             // index 1 (fixed to 0x05)

            // filename
            foreach (char character in fileName)
            {
                data.Add((byte)character);              // index 2...(filename)
            }
            data.Add(Convert.ToByte('\0'));             // add termination

            // copy list in array
            byte[] dataCopy = new byte[data.Count];
            for (int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

            // set data field of message
            message.DataField = dataCopy;

            // send/receive
            int errorcode = m_Communication.SendWriteWithResponse(newLevelId, message, answer, m_TimeoutInMs);

            // check errorcode
            if (!HandleCommErrorcode(errorcode))
                return false;

            // check the ControllerFunctionCode and StatusByte
            if (answer.DataField[0] != 0x05)
                return false;

            // handle the status and raises error if needed
            if (!HandleStatusByte(answer.DataField[1]))
                return false;

            return true;
        }

        /// <summary>
        /// EMI rename file method (renames a file on file system).
        /// </summary>
        /// <param name="oldName">The old filename (path and file extension are required and max. 255 chars).</param>
        /// <param name="newName">The new filename (path and file extension are required and max. 255 chars).</param>
        /// <returns>True if the request succeeded.</returns>
        public bool RenameFile(string oldName, string newName)
        {
            // check communication-object
            if (!CheckCommunication())
                return false;

            // create messages
            CommunicationMessage message = new CommunicationMessage();  // message to send
            CommunicationMessage answer = new CommunicationMessage();   // answered message
            List<byte> data = new List<byte>();

            // set up newlevel id
            int newLevelId = 101;                       // file level

            // ControllerFunctionCode
            data.Add(0x06);                             // index 1 (fixed to 0x06)

            // old filename
            foreach (char character in oldName)
            {
                data.Add((byte)character);              // index 2...(old filename)
            }
            data.Add((byte)0);							// add termination

            // new filename
            foreach (char character in newName)
            {
                data.Add((byte)character);              // index x...(new filename)
            }
            data.Add((byte)0);							// add termination

            // copy list in array
            byte[] dataCopy = new byte[data.Count];
            for (int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

            // set data field of message
            message.DataField = dataCopy;

            // send/receive
            int errorcode = m_Communication.SendWriteWithResponse(newLevelId, message, answer, m_TimeoutInMs);

            // check errorcode
            if (!HandleCommErrorcode(errorcode))
                return false;

            // check the ControllerFunctionCode and StatusByte
            if (answer.DataField[0] != 0x06)
                return false;

            // handle the status and raises error if needed
            if (!HandleStatusByte(answer.DataField[1]))
                return false;

            return true;
        }

        /// <summary>
        /// EMI copy file method (copies a file on file system, can be used to move by using delete).
        /// </summary>
        /// <param name="source">The source filename (path and file extension are required and max. 255 chars).</param>
        /// <param name="destination">The destination filename (path and file extension are required and max. 255 chars).</param>
        /// <returns>True if the request succeeded.</returns>
        public bool CopyFile(string source, string destination)
        {
            // check communication-object
            if (!CheckCommunication())
                return false;

            // create messages
            CommunicationMessage message = new CommunicationMessage();  // message to send
            CommunicationMessage answer = new CommunicationMessage();   // answered message
            List<byte> data = new List<byte>();

            // set up newlevel id
            int newLevelId = 101;                       // file level

            // ControllerFunctionCode
            data.Add(0x07);                             // index 1 (fixed to 0x07)

            // old filename
            foreach (char character in source)
            {
                data.Add((byte)character);              // index 2...(old filename)
            }
            data.Add((byte)0);							// add termination

            // new filename
            foreach (char character in destination)
            {
                data.Add((byte)character);              // index x...(new filename)
            }
            data.Add((byte)0);							// add termination

            // copy list in array
            byte[] dataCopy = new byte[data.Count];
            for (int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

            // set data field of message
            message.DataField = dataCopy;

            // send/receive
            int errorcode = m_Communication.SendWriteWithResponse(newLevelId, message, answer, m_TimeoutInMs);

            // check errorcode
            if (!HandleCommErrorcode(errorcode))
                return false;

            // check the ControllerFunctionCode and StatusByte
            if (answer.DataField[0] != 0x07)
                return false;

            // handle the status and raises error if needed
            if (!HandleStatusByte(answer.DataField[1]))
                return false;

            return true;
        }

        /// <summary>
        /// EMI directory list method (lists directory, starting from entry).
        /// </summary>
        /// <param name="entry">start address of list of entries to show</param>
        /// <param name="directory">the dirctory to look up</param>
        /// <param name="listing">list of files, that are found</param>
        /// <param name="status">status of the function call</param>
        /// <returns>True if the request succeeded.</returns>
        public bool DirList(int entry, string directory, ref string listing, ref byte status)
        {
            // check communication-object
            if (!CheckCommunication())
                return false;

            // create messages
            CommunicationMessage message = new CommunicationMessage();  // message to send
            CommunicationMessage answer = new CommunicationMessage();   // answered message
            List<byte> data = new List<byte>();

            // set up newlevel id
            int newLevelId = 101;                       // file level

            // ControllerFunctionCode
            data.Add(0x08);                             // index 1 (fixed to 0x08)

            // Start list at given entry
            data.Add((byte)(entry >> 8));               // index 2 (MSB)
            data.Add((byte)(entry));                    // index 3 (LSB)

            // Directory to list
            foreach (char character in directory)
            {
                data.Add((byte)character);              // index 4...(name)
            }
            data.Add(0x00);

            // copy list in array
            byte[] dataCopy = new byte[data.Count];
            for (int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

            // set data field of message
            message.DataField = dataCopy;

            // send/receive
            int errorcode = m_Communication.SendReceive(newLevelId, message, answer, m_TimeoutInMs);

            // check errorcode
            if (!HandleCommErrorcode(errorcode))
                return false;

            // check the ControllerFunctionCode and StatusByte
            if (answer.DataField[0] != 0x08)
                return false;

            // handle the status and raises error if needed
            status = answer.DataField[1];
            if (!HandleStatusByte(status))
                return false;

            // set listing
            listing = string.Empty;
            for (int i = 2; i < answer.DataField.Length; i++)
            {
                listing += (char)answer.DataField[i];
            }

            return true;
        }

        /// <summary>
        /// EMI setting of file attributes.
        /// </summary>
        /// <param name="attributes">7 x 2 bits: read, write, directory, system, hidden, archiv, execute</param>
        /// <param name="name">Fully qualified file name (path and extension)</param>
        /// <returns>True if the request succeeded.</returns>
        public bool SetFileAttributes(int attributes, string name)
        {
            // check communication-object
            if (!CheckCommunication())
                return false;

            // create messages
            CommunicationMessage message = new CommunicationMessage();  // message to send
            CommunicationMessage answer = new CommunicationMessage();   // answered message
            List<byte> data = new List<byte>();

            // set up newlevel id
            int newLevelId = 101;                       // file level

            // ControllerFunctionCode
            data.Add(0x09);                             // index 1 (fixed to 0x09)

            // Attributes
            data.Add((byte)(attributes >> 8));          // index 2 (MSB)
            data.Add((byte)(attributes));               // index 3 (LSB)

            // Filename
            foreach (char character in name)
            {
                data.Add((byte)character);              // index 4...(name)
            }
            data.Add(0x00);

            // copy list in array
            byte[] dataCopy = new byte[data.Count];
            for (int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

            // set data field of message
            message.DataField = dataCopy;

            // send/receive
            int errorcode = m_Communication.SendWriteWithResponse(newLevelId, message, answer, m_TimeoutInMs);

            // check errorcode
            if (!HandleCommErrorcode(errorcode))
                return false;

            // check the ControllerFunctionCode and StatusByte
            if (answer.DataField[0] != 0x09)
                return false;

            // handle the status and raises error if needed
            if (!HandleStatusByte(answer.DataField[1]))
                return false;

            return true;
        }

        /// <summary>
        /// EMI Getting of file attributes
        /// </summary>
        /// <param name="name">Fully qualified file name (path and extension)</param>
        /// <param name="attributes">16 bit unsigend integer</param>
        /// <returns>True if the request succeeded.</returns>
        public bool GetFileAttributes(string name, ref int attributes)
        {
            // check communication-object
            if (!CheckCommunication())
                return false;

            // create messages
            CommunicationMessage message = new CommunicationMessage();  // message to send
            CommunicationMessage answer = new CommunicationMessage();   // answered message
            List<byte> data = new List<byte>();

            // set up newlevel id
            int newLevelId = 101;                       // file level

            // ControllerFunctionCode
            data.Add(0x0A);                             // index 1 (fixed to 0x0A)

            // Filename
            foreach (char character in name)
            {
                data.Add((byte)character);              // index 2...(name)
            }
            data.Add(0x00);

            // copy list in array
            byte[] dataCopy = new byte[data.Count];
            for (int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

            // set data field of message
            message.DataField = dataCopy;

            // send/receive
            int errorcode = m_Communication.SendReceive(newLevelId, message, answer, m_TimeoutInMs);

            // check errorcode
            if (!HandleCommErrorcode(errorcode))
                return false;

            // check the ControllerFunctionCode and StatusByte
            if (answer.DataField[0] != 0x0A)
                return false;

            // handle the status and raises error if needed
            if (!HandleStatusByte(answer.DataField[1]))
                return false;

            // set attributes
            attributes = (answer.DataField[2] << 8) + answer.DataField[3];

            return true;
        }

        /// <summary>
        /// EMI login
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <param name="attributes"></param>
        /// <returns>True if the request succeeded.</returns>
        public bool Login(int type, string value, ref byte[] attributes)
        {
            // check communication-object
            if (!CheckCommunication())
                return false;

            // create messages
            CommunicationMessage message = new CommunicationMessage();  // message to send
            CommunicationMessage answer = new CommunicationMessage();   // answered message
            List<byte> data = new List<byte>();

            // set up newlevel id
            int newLevelId = 101;                       // file level

            // ControllerFunctionCode
            data.Add(0x0B);                             // index 1 (fixed to 0x0B)

            // Login type
            data.Add((byte)type);                       // index 2 (LoginType)

            // Login value
            foreach (char character in value)
            {
                data.Add((byte)character);              // index 3...(value)
            }
            data.Add(0x00);

            // copy list in array
            byte[] dataCopy = new byte[data.Count];
            for (int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

            // set data field of message
            message.DataField = dataCopy;

            // send/receive
            int errorcode = m_Communication.SendWriteWithResponse(newLevelId, message, answer, m_TimeoutInMs);

            // check errorcode
            if (!HandleCommErrorcode(errorcode))
                return false;

            // check the ControllerFunctionCode and StatusByte
            if (answer.DataField[0] != 0x0B)
                return false;

            // handle the status and raises error if needed
            if (!HandleStatusByte(answer.DataField[1]))
                return false;

            // set attributes
            int i = 8; // peldebexOI_Size
            attributes = new byte[i];
            for (int j = 0; j < i; j++)
               attributes[j] = answer.DataField[2 + j];

            return true;
        }

        /// <summary>
        /// EMI Make directory
        /// </summary>
        /// <param name="name">Fully qualified directory name (path and extension)</param>
        /// <returns>True if the request succeeded.</returns>
        public bool Mkdir(string name)
        {
            // check communication-object
            if (!CheckCommunication())
                return false;

            // create messages
            CommunicationMessage message = new CommunicationMessage();  // message to send
            CommunicationMessage answer = new CommunicationMessage();   // answered message
            List<byte> data = new List<byte>();

            // set up newlevel id
            int newLevelId = 101;                       // file level

            // ControllerFunctionCode
            data.Add(0x0C);                             // index 1 (fixed to 0x0C)

            // Filename
            foreach (char character in name)
            {
                data.Add((byte)character);              // index 2...(name)
            }
            data.Add(0x00);

            // copy list in array
            byte[] dataCopy = new byte[data.Count];
            for (int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

            // set data field of message
            message.DataField = dataCopy;

            // send/receive
            int errorcode = m_Communication.SendWriteWithResponse(newLevelId, message, answer, m_TimeoutInMs);

            // check errorcode
            if (!HandleCommErrorcode(errorcode))
                return false;

            // check the ControllerFunctionCode and StatusByte
            if (answer.DataField[0] != 0x0C)
                return false;

            // handle the status and raises error if needed
            if (!HandleStatusByte(answer.DataField[1]))
                return false;

            return true;
        }

        /// <summary>
        /// EMI Remove directory
        /// </summary>
        /// <param name="name">Full qualified directory name (path and extension)</param>
        /// <returns>True if the request succeeded.</returns>
        public bool Rmdir(string name)
        {
            // check communication-object
            if (!CheckCommunication())
                return false;

            // create messages
            CommunicationMessage message = new CommunicationMessage();  // message to send
            CommunicationMessage answer = new CommunicationMessage();   // answered message
            List<byte> data = new List<byte>();

            // set up newlevel id
            int newLevelId = 101;                       // file level

            // ControllerFunctionCode
            data.Add(0x0D);                             // index 1 (fixed to 0x0D)

            // Filename
            foreach (char character in name)
            {
                data.Add((byte)character);              // index 2...(name)
            }
            data.Add(0x00);

            // copy list in array
            byte[] dataCopy = new byte[data.Count];
            for (int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

            // set data field of message
            message.DataField = dataCopy;

            // send/receive
            int errorcode = m_Communication.SendWriteWithResponse(newLevelId, message, answer, m_TimeoutInMs);

            // check errorcode
            if (!HandleCommErrorcode(errorcode))
                return false;

            // check the ControllerFunctionCode and StatusByte
            if (answer.DataField[0] != 0x0D)
                return false;

            // handle the status and raises error if needed
            if (!HandleStatusByte(answer.DataField[1]))
                return false;

            return true;
        }

        /// <summary>
        /// EMI set parameter table value
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="moduleID"></param>
        /// <param name="tableID"></param>
        /// <param name="rowID"></param>
        /// <param name="size"></param>
        /// <param name="value"></param>
        /// <param name="status"></param>
        /// <returns>True if the request succeeded.</returns>
        public bool SetParameterValue(int userID, int moduleID, int tableID, int rowID, int size, byte[] value, ref byte status)
        {
            lock(this)
            {
                // check communication-object
                if (!CheckCommunication())
                    return false;

                // create messages
                CommunicationMessage message = new CommunicationMessage();  // message to send
                CommunicationMessage answer = new CommunicationMessage();   // answered message
                List<byte> data = new List<byte>();

                // set up newlevel id
                int newLevelId = 105;                   // parameter level

                // ControllerFunctionCode
                data.Add(0x04); 

                // apendo userID to message
                data.Add((byte)(userID >> 8));
                data.Add((byte)(userID));

                // apendo moduleID to message
                data.Add((byte)(moduleID >> 8));
                data.Add((byte)(moduleID));

                // apendo tableID to message
                data.Add((byte)(tableID >> 8));
                data.Add((byte)(tableID));

                // apendo rowID to message
                data.Add((byte)(rowID >> 8));
                data.Add((byte)(rowID));

                // apendo size to message
                data.Add((byte)(size >> 8));
                data.Add((byte)(size));

                // fill data array
                foreach(byte dataByte in value) {
                    data.Add(dataByte);
                }

                // copy list in array
                byte[] dataCopy = new byte[data.Count];
                for (int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendReceive(newLevelId, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode))
                    return false;

                // handle the ControllerFunctionCode and StatusByte
                status = answer.DataField[0];
                if (!HandleStatusByte(answer.DataField[0]))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// EMI get parameter table value
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="moduleID"></param>
        /// <param name="tableID"></param>
        /// <param name="rowID"></param>
        /// <param name="size"></param>
        /// <param name="value"></param>
        /// <returns>True if the request succeeded.</returns>
        public bool GetParameterValue(int userID, int moduleID, int tableID, int rowID, int size, ref byte[] value)
        {
            lock(this)
            {
                // check communication-object
                if (!CheckCommunication())
                    return false;

                // create messages
                CommunicationMessage message = new CommunicationMessage();  // message to send
                CommunicationMessage answer = new CommunicationMessage();   // answered message
                List<byte> data = new List<byte>();

                // set up newlevel id
                int newLevelId = 105;                   // parameter level

                // ControllerFunctionCode
                data.Add(0x03); 

                // apendo userID to message
                data.Add((byte)(userID >> 8));
                data.Add((byte)(userID));

                // apendo moduleID to message
                data.Add((byte)(moduleID >> 8));
                data.Add((byte)(moduleID));

                // apendo tableID to message
                data.Add((byte)(tableID >> 8));
                data.Add((byte)(tableID));

                // apendo rowID to message
                data.Add((byte)(rowID >> 8));
                data.Add((byte)(rowID));

                // apendo size to message
                data.Add((byte)(size >> 8));
                data.Add((byte)(size));

                // copy list in array
                byte[] dataCopy = new byte[data.Count];
                for (int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendReceive(newLevelId, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode))
                    return false;

                // handle the ControllerFunctionCode and StatusByte
                if (!HandleStatusByte(answer.DataField[0]))
                    return false;

                // fill result array with answer
                value = new byte[size];
                if (answer.DataField.Length > size)
                    Array.Copy(answer.DataField,1, value, 0, size);
                else
                    return false;

                return true;
            }
        }

        /// <summary>
        /// EMI get row count of parameter table
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="moduleID"></param>
        /// <param name="tableID"></param>
        /// <param name="value">row count of selected table</param>
        /// <returns>True if the request succeeded.</returns>
        public bool GetRowCount(int userID, int moduleID, int tableID, ref int value)
        {
            lock(this)
            {
                // check communication-object
                if (!CheckCommunication())
                    return false;

                // create messages
                CommunicationMessage message = new CommunicationMessage();  // message to send
                CommunicationMessage answer = new CommunicationMessage();   // answered message
                List<byte> data = new List<byte>();

                // set up newlevel id
                int newLevelId = 102;                   // table data level

                // ControllerFunctionCode
                data.Add(0x04);

                // apendo userID to message
                data.Add((byte)(userID >> 8));
                data.Add((byte)userID);

                // apendo moduleID to message
                data.Add((byte)(moduleID >> 8));
                data.Add((byte)moduleID);

                // apendo tableID to message
                data.Add((byte)(tableID >> 8));
                data.Add((byte)tableID);

                // copy list in array
                byte[] dataCopy = new byte[data.Count];
                for(int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendReceive(newLevelId,message,answer,m_TimeoutInMs);

                // check errorcode
                if(!HandleCommErrorcode(errorcode))
                    return false;

                // Check length
                if(answer.DataField.Length < 2 )
                    return false;

                // Parse answer
                value = (answer.DataField[0] << 8) + answer.DataField[1];

                return true;
            }
        }

        /// <summary>
        /// EMI get a certain row from table
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="moduleID"></param>
        /// <param name="tableID"></param>
        /// <param name="rowID"></param>
        /// <param name="value">result row</param>
        /// <returns>True if the request succeeded.</returns>
        public bool GetRow(int userID,int moduleID,int tableID,int rowID, ref byte[] value)
        {
            lock(this)
            {
                // check communication-object
                if (!CheckCommunication())
                    return false;

                // create messages
                CommunicationMessage message = new CommunicationMessage();  // message to send
                CommunicationMessage answer = new CommunicationMessage();   // answered message
                List<byte> data = new List<byte>();

                // set up newlevel id
                int newLevelId = 102;                   // table data level

                // ControllerFunctionCode
                data.Add(0x01);

                // apendo userID to message
                data.Add((byte)(userID >> 8));
                data.Add((byte)userID);

                // apendo moduleID to message
                data.Add((byte)(moduleID >> 8));
                data.Add((byte)moduleID);

                // apendo tableID to message
                data.Add((byte)(tableID >> 8));
                data.Add((byte)tableID);

                // apendo rowID ti message
                data.Add((byte)(rowID >> 8));
                data.Add((byte)rowID);

                // copy list in array
                byte[] dataCopy = new byte[data.Count];
                for(int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendReceive(newLevelId,message,answer,m_TimeoutInMs);

                // check errorcode
                if(!HandleCommErrorcode(errorcode))
                    return false;

                // check status
                if(!HandleStatusByte(answer.DataField[0]))
                    return false;

                // fill result
                value = new byte[answer.DataField.Length - 1];
                for(int j = 1; j < answer.DataField.Length; j++)
                {
                    value[j - 1] = answer.DataField[j];
                }

                return true;
            }
        }

        /// <summary>
        /// Gets the type name and length of all columns of a specific enum table starting from the first column.
        /// If the number of columns exceeds the max reply specfied, the first columns get added until the max size is reached.
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="moduleID"></param>
        /// <param name="tableID"></param>
        /// <param name="firstCol">First column the method starts with if the buffer is too small to contain the complete reply</param>
        /// <param name="maxReplySize">The maximum size of the reply</param>
        /// <param name="value">The result table</param>
        /// <returns>Success</returns>
        public bool GetColumnInfo(int userID, int moduleID, int tableID, int firstCol, int maxReplySize, ref byte[] value)
        {
            lock (this) {
                // check communication-object
                if (!CheckCommunication()) {
                    return false;
                }

                // create messages
                CommunicationMessage message = new CommunicationMessage();  // message to send
                CommunicationMessage answer = new CommunicationMessage();   // answered message
                List<byte> data = new List<byte>();

                // set up newlevel id
                int newLevelId = 102;                   // table data level

                // ControllerFunctionCode
                data.Add(0x07);

                // apendo userID to message
                data.Add((byte)(userID >> 8));
                data.Add((byte)userID);

                // apendo moduleID to message
                data.Add((byte)(moduleID >> 8));
                data.Add((byte)moduleID);

                // apendo tableID to message
                data.Add((byte)(tableID >> 8));
                data.Add((byte)tableID);

                // append first column
                data.Add((byte)(firstCol >> 8));
                data.Add((byte)firstCol);

                // append max reply size
                data.Add((byte)(maxReplySize >> 8));
                data.Add((byte)maxReplySize);

                // copy list in array
                byte[] dataCopy = new byte[data.Count];
                for (int j = 0; j < data.Count; ++j) {
                    dataCopy[j] = data[j];
                }

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendReceive(newLevelId, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode)) {
                    return false;
                }

                // check status
                if (!HandleStatusByte(answer.DataField[0])) {
                    return false;
                }

                // fill result
                value = new byte[answer.DataField.Length - 1];
                for (int j = 1; j < answer.DataField.Length; j++) {
                    value[j - 1] = answer.DataField[j];
                }

                return true;
            }
        }

        /// <summary>
        /// EMI get UTF8-string from data keymaster
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="moduleID"></param>
        /// <param name="tableID"></param>
        /// <param name="rowID"></param>
        /// <param name="column"></param>
        /// <param name="value">result string</param>
        /// <returns>True if the request succeeded.</returns>
        public bool GetCellAsString(int userID, int moduleID, int tableID, int rowID, string column, ref string value)
        {
            lock(this)
            {
                // check communication-object
                if (!CheckCommunication())
                    return false;

                // create messages
                CommunicationMessage message = new CommunicationMessage();  // message to send
                CommunicationMessage answer = new CommunicationMessage();   // answered message
                List<byte> data = new List<byte>();

                // set up newlevel id
                int newLevelId = 102;                   // table data level

                // ControllerFunctionCode
                data.Add(0x03);

                // apendo userID to message
                data.Add((byte)(userID >> 8));
                data.Add((byte)userID);

                // apendo moduleID to message
                data.Add((byte)(moduleID >> 8));
                data.Add((byte)moduleID);

                // apendo tableID to message
                data.Add((byte)(tableID >> 8));
                data.Add((byte)tableID);

                // apendo rowID ti message
                data.Add((byte)(rowID >> 8));
                data.Add((byte)rowID);

                // apendo columnName ti message
                for (int j = 0; j < 20; j++)
                {
                    if (j < column.Length)
                        data.Add((byte)column[j]);
                    else
                        data.Add(0x00);
                }

                // copy list in array
                byte[] dataCopy = new byte[data.Count];
                for(int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendReceive(newLevelId, message, answer, m_TimeoutInMs);

                // check errorcode
                if(!HandleCommErrorcode(errorcode))
                    return false;

                // check status
                if(!HandleStatusByte(answer.DataField[0]))
                    return false;

                // fill result
                value = Encoding.UTF8.GetString(answer.DataField, 1, answer.DataField.Length - 1);

                return true;
            }
        }

        /// <summary>
        /// EMI get 32bit-integer from data keymaster
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="moduleID"></param>
        /// <param name="tableID"></param>
        /// <param name="rowID"></param>
        /// <param name="column"></param>
        /// <param name="value">result number</param>
        /// <returns>True if the request succeeded.</returns>
        public bool GetCellAsInt32(int userID, int moduleID, int tableID, int rowID, string column, ref int value)
        {
            lock(this)
            {
                // check communication-object
                if (!CheckCommunication())
                    return false;

                // create messages
                CommunicationMessage message = new CommunicationMessage();  // message to send
                CommunicationMessage answer = new CommunicationMessage();   // answered message
                List<byte> data = new List<byte>();

                // set up newlevel id
                int newLevelId = 102;                   // table data level

                // ControllerFunctionCode
                data.Add(0x02);

                // apendo userID to message
                data.Add((byte)(userID >> 8));
                data.Add((byte)userID);

                // apendo moduleID to message
                data.Add((byte)(moduleID >> 8));
                data.Add((byte)moduleID);

                // apendo tableID to message
                data.Add((byte)(tableID >> 8));
                data.Add((byte)tableID);

                // apendo rowID ti message
                data.Add((byte)(rowID >> 8));
                data.Add((byte)rowID);

                // apendo columnName ti message
                for (int j = 0; j < 20; j++)
                {
                    if (j < column.Length)
                        data.Add((byte)column[j]);
                    else
                        data.Add(0x00);
                }

                // copy list in array
                byte[] dataCopy = new byte[data.Count];
                for(int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendReceive(newLevelId, message, answer, m_TimeoutInMs);

                // check errorcode
                if(!HandleCommErrorcode(errorcode))
                    return false;

                // check status
                if(!HandleStatusByte(answer.DataField[0]))
                    return false;

                // fill result
                value = (answer.DataField[1] << 24) + (answer.DataField[2] << 16) + (answer.DataField[3] << 8) + answer.DataField[4];

                return true;
            }
        }

        /// <summary>
        /// EMI open tool method (opens a data tool and returns a distinct handle).
        /// </summary>
        /// <param name="handle">The resulting handle of the opened file in case OF_OK.</param>
        /// <param name="status">The resulting status (Systemenum opFileResult_C).</param>
        /// <returns>True if the request succeeded.</returns>
        public bool OpenTool(ref byte handle, ref byte status)
        {
            lock(this)
            {
                // check communication-object
                if (!CheckCommunication())
                    return false;

                // create messages
                CommunicationMessage message = new CommunicationMessage();    // message to send
                CommunicationMessage answer = new CommunicationMessage();     // answered message
                List<byte> data = new List<byte>();

                // set up newlevel id
                int newLevelId = 106;                   // data tool level

                // ControllerFunctionCode
                data.Add(0x01);

                // copy list in array
                byte[] dataCopy = new byte[data.Count];
                for (int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendWriteWithResponse(newLevelId, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode))
                    return false;

                // check the ControllerFunctionCode and StatusByte
                if (answer.DataField.Length < 3)
                    return false;

                if (answer.DataField[0] != 0x01)
                    return false;

                // set handle and status
                status = answer.DataField[1];
                handle = answer.DataField[2];

                // handle the status and raises error if needed
                if (!HandleStatusByte(status))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// EMI close tool method (closes a currently open tool reference).
        /// </summary>
        /// <param name="handle">The handle of the tool to close in case OF_OK.</param>
        /// <param name="status">The resulting status (Systemenum opFileResult_C).</param>
        /// <returns>True if the request succeeded.</returns>
        public bool CloseTool(byte handle, ref byte status)
        {
            lock(this)
            {
                // check communication-object
                if (!CheckCommunication())
                    return false;

                // create messages
                CommunicationMessage message = new CommunicationMessage();    // message to send
                CommunicationMessage answer = new CommunicationMessage();     // answered message
                List<byte> data = new List<byte>();

                // set up newlevel id
                int newLevelId = 106;                   // data tool level

                // ControllerFunctionCode
                data.Add(0x02);

                data.Add(handle);

                // copy list in array
                byte[] dataCopy = new byte[data.Count];
                for (int j = 0; j < data.Count; ++j) dataCopy[j] = data[j];

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendWriteWithResponse(newLevelId, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode))
                    return false;

                // check the ControllerFunctionCode and StatusByte
                if (answer.DataField.Length < 2)
                    return false;

                if (answer.DataField[0] != 0x02)
                    return false;

                // handle the status and raises error if needed
                status = answer.DataField[1];
                if (!HandleStatusByte(status))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// EMI write PD method (writes process data to nano).
        /// </summary>
        /// <param name="handle">The handle of the opened data tool</param>
        /// <param name="index">The start index of the PD block</param>
        /// <param name="count">The number of PDs to change</param>
        /// <param name="data">The data in this format: [pd1][pd2]...[pdN]</param>
        /// <param name="status">The resulting status (Systemenum opFileResult_C).</param>
        /// <returns>True if the request succeeded.</returns>
        public bool WritePD(byte handle, byte index, byte count, byte[] data, ref byte status)
        {
            lock (this) {
                // check communication-object
                if (!CheckCommunication()) {
                    return false;
                }

                // create messages
                CommunicationMessage message = new CommunicationMessage();    // message to send
                CommunicationMessage answer = new CommunicationMessage();     // answered message
                List<byte> messageData = new List<byte>();

                // set up newlevel id
                int newLevelId = 106;                            // data tool level

                // ControllerFunctionCode
                messageData.Add(0x03);                           // index 1 (fixed to 0x03)

                // handle
                messageData.Add(handle);                         // index 2 (handle)
                messageData.Add(index);                          // index 3 (start index)
                messageData.Add(count);                          // index 4 (count)

                if (data.Length < (count * 4)) {
                    return false;
                }

                // include data to write
                for (int j = 0; j < (count * 4); j++) {
                    messageData.Add(data[j]);                    // index 5..(number * 4)
                }

                // copy list in array
                byte[] dataCopy = new byte[messageData.Count];
                for (int j = 0; j < messageData.Count; ++j) dataCopy[j] = messageData[j];

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendWriteWithResponse(newLevelId, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode)) {
                    return false;
                }

                // check length
                if (answer.DataField.Length < 2) {
                    return false;
                }

                // check the ControllerFunctionCode and StatusByte
                if (answer.DataField[0] != 0x03) {
                    return false;
                }

                // set status
                status = answer.DataField[1];

                // handle the status and raises error if needed
                if (!HandleStatusByte(status)) {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// EMI read PD method (reads process data from nano).
        /// </summary>
        /// <param name="handle">The handle of the opened data tool</param>
        /// <param name="index">The start index of the PD block</param>
        /// <param name="count">The number of PDs to read</param>
        /// <param name="data">The data in this format: [pd1][pd2]...[pdN]</param>
        /// <param name="status">The resulting status (Systemenum opFileResult_C).</param>
        /// <returns>True if the request succeeded.</returns>
        public bool ReadPD(byte handle, byte index, byte count, ref byte[] data, ref byte status)
        {
            lock (this) {
                // check communication-object
                if (!CheckCommunication()) {
                    return false;
                }

                // create messages
                CommunicationMessage message = new CommunicationMessage();    // message to send
                CommunicationMessage answer = new CommunicationMessage();     // answered message
                List<byte> messageData = new List<byte>();

                // set up newlevel id
                int newLevelId = 106;                            // data tool level

                // ControllerFunctionCode
                messageData.Add(0x04);                           // index 1 (fixed to 0x04)

                // handle
                messageData.Add(handle);                         // index 2 (handle)
                messageData.Add(index);                          // index 3 (start index)
                messageData.Add(count);                          // index 4 (count)

                // copy list in array
                byte[] dataCopy = new byte[messageData.Count];
                for (int j = 0; j < messageData.Count; ++j) dataCopy[j] = messageData[j];

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendWriteWithResponse(newLevelId, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode)) {
                    return false;
                }

                // check length
                if (answer.DataField.Length < 3) {
                    return false;
                }

                // check the ControllerFunctionCode and StatusByte
                if (answer.DataField[0] != 0x04) {
                    return false;
                }

                // set status
                status = answer.DataField[1];

                // set length
                data = new byte[answer.DataField.Length - 2];

                // include data (e.g. index 5...(end of message)
                for (int j = 2; j < answer.DataField.Length; j++) {
                    data[j - 2] = answer.DataField[j];
                }

                // handle the status and raises error if needed
                if (!HandleStatusByte(status)) {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// EMI update faulthistory method, which updates the faulthistory for the given tool with the masks and returns
        /// the last inserted module and table pair.
        /// </summary>
        /// <param name="handle">The handle of the opened data tool</param>
        /// <param name="updateMask1">The first update mask 32-bit.</param>
        /// <param name="updateMask2">The second update mask 32-bit.</param>
        /// <param name="status">The resulting status (Systemenum opFileResult_C).</param>
        /// <param name="module">The module of the last inserted trigger.</param>
        /// <param name="table">The table of the last inserted trigger.</param>
        /// <returns>True if the request succeeded.</returns>
        public bool UpdateFaultHistory(byte handle, uint updateMask1, uint updateMask2, ref byte status, ref UInt16 module, ref UInt16 table)
        {
            lock(this)
            {
                // check communication-object
                if (!CheckCommunication())
                    return false;

                // create messages
                CommunicationMessage message = new CommunicationMessage();    // message to send
                CommunicationMessage answer = new CommunicationMessage();     // answered message
                List<byte> messageData = new List<byte>();

                // set up newlevel id
                int newLevelId = 106;                           // data tool level

                // ControllerFunctionCode
                messageData.Add(0x05);                          // index 1 (fixed to 0x05)

                // handle
                messageData.Add(handle);                        // index 2 (handle)

                // updatemask1
                messageData.Add((byte)(updateMask1 >> 24));     // index 3 (updatemask1)
                messageData.Add((byte)(updateMask1 >> 16));     // index 4 (updatemask1)
                messageData.Add((byte)(updateMask1 >> 8));      // index 5 (updatemask1)
                messageData.Add((byte)(updateMask1));           // index 6 (updatemask1)

                // updatemask2
                messageData.Add((byte)(updateMask2 >> 24));     // index 7 (updatemask2)
                messageData.Add((byte)(updateMask2 >> 16));     // index 8 (updatemask2)
                messageData.Add((byte)(updateMask2 >> 8));      // index 9 (updatemask2)
                messageData.Add((byte)(updateMask2));           // index 10 (updatemask2)

                // copy list in array
                byte[] dataCopy = new byte[messageData.Count];
                for (int j = 0; j < messageData.Count; ++j) dataCopy[j] = messageData[j];

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendWriteWithResponse(newLevelId, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode))
                    return false;

                // check length
                if (answer.DataField.Length < 6)
                    return false;

                // check the ControllerFunctionCode and StatusByte
                status = answer.DataField[1];
                if (answer.DataField[0] != 0x05)
                    return false;

                // set module
                module = (UInt16)((answer.DataField[2] << 8) + answer.DataField[3]);

                // set table
                table = (UInt16)((answer.DataField[4] << 8) + answer.DataField[5]);

                // handle the status and raises error if needed
                if (!HandleStatusByte(status))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// EMI clear faulthistory method, which clears the faulthistory for the given tool.
        /// </summary>
        /// <param name="handle">The handle of the opened data tool.</param>
        /// <param name="status">The resulting status (Systemenum opFileResult_C).</param>
        /// <returns>True if the request succeeded.</returns>
        public bool ClearFaultHistory(byte handle, ref byte status)
        {
            lock(this)
            {
                // check communication-object
                if (!CheckCommunication())
                    return false;

                // create messages
                CommunicationMessage message = new CommunicationMessage();    // message to send
                CommunicationMessage answer = new CommunicationMessage();     // answered message
                List<byte> messageData = new List<byte>();

                // set up newlevel id
                int newLevelId = 106;                           // data tool level

                // ControllerFunctionCode
                messageData.Add(0x06);                          // index 1 (fixed to 0x06)

                // handle
                messageData.Add(handle);                        // index 2 (handle)

                // copy list in array
                byte[] dataCopy = new byte[messageData.Count];
                for (int j = 0; j < messageData.Count; ++j) dataCopy[j] = messageData[j];

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendWriteWithResponse(newLevelId, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode))
                    return false;

                // check length
                if (answer.DataField.Length < 2)
                    return false;

                // check the ControllerFunctionCode and StatusByte
                status = answer.DataField[1];
                if (answer.DataField[0] != 0x06)
                    return false;

                // handle the status and raises error if needed
                if (!HandleStatusByte(status))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Checks if communication object is valid.
        /// </summary>
        /// <returns>Communication OK</returns>
        private bool CheckCommunication()
        {
            // check if communication-object is null
            if (m_Communication == null)
            {
                if (m_ErrorReceived != null)
                {
                    m_ErrorReceived(this, "External Message Interface has no communication protocol.", EMIErrorType.Error);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles the received status byte.
        /// </summary>
        /// <param name="status">The status byte</param>
        /// <returns>The outcome of the method (true = handled successfully; false = error occurred).</returns>
        private bool HandleStatusByte(byte status)
        {
            // check the returned status
            if (unchecked((sbyte)status) != (sbyte)0)
            {
                string methodName = "";

                // find current method name
                System.Diagnostics.StackFrame stackFrame;
                stackFrame = new System.Diagnostics.StackFrame(1);
                methodName = stackFrame.GetMethod().Name;

                // raise error
                if (m_ErrorReceived != null)
                {
                    m_ErrorReceived(this, "External Message Interface warning in " + methodName + ", code: " + unchecked((sbyte)status), EMIErrorType.Warning);
                }

                return false;
            }

            // status is fine
            return true;
        }

        /// <summary>
        /// Handles the received error code.
        /// </summary>
        /// <param name="errorcode">The error code</param>
        /// <returns>The outcome of the method (true = handled successfully; false = error occurred).</returns>
        private bool HandleCommErrorcode(int errorcode)
        {
            lock (this)
            {

                // check if error (2 = communication ok)
                if (errorcode != (int)SendReceiveResults.Success)
                {
                    // send event
                    if (m_ErrorReceived != null)
                    {
                        switch (errorcode)
                        {
                            case -2:
                                m_ErrorReceived(this, "No ACK received.", EMIErrorType.Error);
                                break;

                            case 1:
                                {
                                    m_ErrorReceived(this, "Communication timeout.", EMIErrorType.Error);
                                    break;
                                }

                            case -7:
                                {
                                    m_ErrorReceived(this, "Communication in offline-mode.", EMIErrorType.Error);
                                    break;
                                }

                            case -8:
                                {
                                    m_ErrorReceived(this, "Invalid message size.", EMIErrorType.Error);
                                    break;
                                }

                            default:
                                {
                                    m_ErrorReceived(this, "HMI error: " + errorcode, EMIErrorType.Error);
                                    break;
                                }
                        }
                    }

                    return false;
                }

                // error code is fine
                return true;
            }
        }

        /// <summary>
        /// Timeout in milliseconds
        /// </summary>
        public int TimeoutInMs
        {
            get { return m_TimeoutInMs; }
            set { m_TimeoutInMs = value; }
        }

        /// <summary>
        /// EMI read variable method
        /// </summary>
        /// <param name="readCommand">E.g. 0x14 for variables on the model layer</param>
        /// <param name="index">Address of variable</param>
        /// <param name="numberOfVariables">Number of variables to read</param>
        /// <param name="IECType">Type of the IEC structure</param>
        /// <param name="value">Contents of the variable</param>
        /// <returns>Communication OK</returns>
        public bool ReadVariable(byte readCommand, UInt16 index, UInt16 numberOfVariables, ref byte IECType, ref byte[] value)
        {
            lock (this)
            {

                // check communication-object
                if (!CheckCommunication()) {
                    return false;
                }

                // create messages
                CommunicationMessage message = new CommunicationMessage(); // message to send
                CommunicationMessage answer = new CommunicationMessage();  // answered message
                List<byte> data = new List<byte>();

                // set up newlevel id
                int newLevelId = 11;                    // execute level

                // ControllerFunctionCode
                data.Add(readCommand);

                // Set start address
                data.Add((byte)(index >> 8));
                data.Add((byte)(index));

                // Number of variables
                data.Add((byte)(numberOfVariables >> 8));
                data.Add((byte)(numberOfVariables));

                // copy list in array
                byte[] dataCopy = new byte[data.Count];
                for (int j = 0; j < data.Count; ++j) {
                    dataCopy[j] = data[j];
                }

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendReceive(newLevelId, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode)) {
                    return false;
                }

                // check length
                if (answer.DataField.Length < 2) {
                    return false;
                }

                // Get IECType
                IECType = answer.DataField[0];

                // check the ControllerFunctionCode  
                if (IECType == 0xFF) {
                    return false;
                }

                // Get variable value
                value = new byte[answer.DataField.Length - 1];
                Array.Copy(answer.DataField, 1, value, 0, value.Length);

                return true;
            }
        }

        /// <summary>
        /// Reads a system variable from the system.
        /// </summary>
        /// <param name="index">Address of variable</param>
        /// <param name="IECType">Type of the IEC structure</param>
        /// <param name="value">Contents of variable</param>
        /// <returns>Communication ok</returns>
        public bool ReadSystemVariable(UInt16 index, ref byte IECType, ref byte[] value)
        {
            lock (this) { 
                // check communication-object
                if (!CheckCommunication()) {
                    return false;
                }

                // create messages
                CommunicationMessage message = new CommunicationMessage(); // message to send
                CommunicationMessage answer = new CommunicationMessage();  // answered message
                List<byte> data = new List<byte>();

                // set up newlevel id
                int newLevelId = 56;                    // system level

                // ControllerFunctionCode
                data.Add(0x00);

                // Set index
                data.Add((byte)index);

                // Unused MSB
                data.Add(0x00);

                // copy list in array
                byte[] dataCopy = new byte[data.Count];
                for (int j = 0; j < data.Count; ++j) {
                    dataCopy[j] = data[j];
                }

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendReceive(newLevelId, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode)) {
                    return false;
                }

                // check length
                if (answer.DataField.Length < 2) {
                    return false;
                }

                // Get IECType
                IECType = answer.DataField[0];

                // check the ControllerFunctionCode  
                if (IECType == 0xFF) {
                    return false;
                }

                // Get variable value
                value = new byte[answer.DataField.Length - 1];
                Array.Copy(answer.DataField, 1, value, 0, value.Length);

                return true;
            }
        }

        /// <summary>
        /// EMI write variable method
        /// </summary>
        /// <param name="writeCommand">E.g. 0x1F for variables on the model layer</param>
        /// <param name="index">Address of variable</param>
        /// <returns>Communication ok</returns>
        public bool WriteVariable(byte writeCommand, UInt16 index, byte[] value)
        {
            lock(this)
            {
                // check communication-object
                if (!CheckCommunication()) {
                    return false;
                }

                // create messages
                CommunicationMessage message = new CommunicationMessage();  // message to send
                CommunicationMessage answer = new CommunicationMessage();   // answered message
                List<byte> data = new List<byte>();

                // set up newlevel id
                int newLevelId = 11;                    // execute level

                // ControllerFunctionCode
                data.Add(writeCommand);

                // Set start address
                data.Add((byte)(index >> 8));
                data.Add((byte)(index));

                // Add values
                foreach (byte b in value) {
                    data.Add(b);
                }

                // copy list in array
                byte[] dataCopy = new byte[data.Count];
                for (int j = 0; j < data.Count; ++j) {
                    dataCopy[j] = data[j];
                }

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendWrite(newLevelId, message);

                // check errorcode
                if (!HandleCommErrorcode(errorcode)) {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Reads device information from the system.
        /// </summary>
        /// <param name="commandIndex1">Command Index MSB</param>
        /// <param name="commandIndex2">Command Index LSB</param>
        /// <param name="deviceNumber1">Device Number MSB</param>
        /// <param name="deviceNumber2">Device Number LSB</param>
        /// <param name="answer">Device data</param>
        /// <returns>Communication OK</returns>
        public bool ReadDeviceData(byte commandIndex1, byte commandIndex2, byte deviceNumber1, byte deviceNumber2, ref byte[] answer)
        {
            lock(this)
            {
                // check communication-object
                if (!CheckCommunication()) {
                    return false;
                }

                // create messages
                CommunicationMessage message = new CommunicationMessage(); // message to send
                CommunicationMessage reply = new CommunicationMessage();   // answered message
                List<byte> data = new List<byte>();

                // set up newlevel id
                int newLevelId = 10;                    // device level

                // Add request
                data.Add(commandIndex1);
                data.Add(commandIndex2);
                data.Add(deviceNumber1);
                data.Add(deviceNumber2);

                // copy list in array
                byte[] dataCopy = new byte[data.Count];
                for (int j = 0; j < data.Count; ++j) {
                    dataCopy[j] = data[j];
                }

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendReceive(newLevelId, message, reply, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode)) {
                    return false;
                }

                // Get answer
                answer = new byte[reply.DataField.Length];
                Array.Copy(reply.DataField, 0, answer, 0, answer.Length);

                return true;
            }
        }

        /// <summary>
        /// Reads a portion of the memory from the system.
        /// </summary>
        /// <param name="commandIndex">Command Index</param>
        /// <param name="offset">Offset inside memory</param>
        /// <param name="count">Number of bytes to read</param>
        /// <param name="memory">Selection of memory to read</param>
        /// <param name="data">Memory dump</param>
        /// <returns>Communication OK</returns>
        public bool ReadMemoryImage(byte commandIndex, UInt32 offset, UInt16 count, byte memory, ref byte[] data)
        {
            lock(this)
            {
                // check communication-object
                if (!CheckCommunication()) {
                    return false;
                }

                // create messages
                CommunicationMessage message = new CommunicationMessage(); // message to send
                CommunicationMessage answer = new CommunicationMessage();  // answered message
                List<byte> messageData = new List<byte>();

                // set up newlevel id
                int newLevelId = 5;                     // datacenter level

                // ControllerFunctionCode
                messageData.Add(commandIndex);

                // offset
                messageData.Add((byte)(offset >> 24));
                messageData.Add((byte)(offset >> 16));
                messageData.Add((byte)(offset >> 8));
                messageData.Add((byte)(offset));

                // count
                messageData.Add((byte)(count >> 8));
                messageData.Add((byte)(count));

                // memory selection
                messageData.Add(memory);

                // copy list in array
                byte[] dataCopy = new byte[messageData.Count];
                for (int j = 0; j < messageData.Count; ++j) dataCopy[j] = messageData[j];

                // set data field of message
                message.DataField = dataCopy;

                // send/receive
                int errorcode = m_Communication.SendReceive(newLevelId, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode)) {
                    return false;
                }

                // check length
                if (answer.DataField.Length < 4) {
                    if (m_ErrorReceived != null) {
                        m_ErrorReceived(this, "Invalid answer message.", EMIErrorType.Error);
                    }
                    return false;
                }

                // check if offset matches
                UInt32 tempOffset = ((UInt32)(answer.DataField[0]) << 24) + ((UInt32)(answer.DataField[1]) << 16) + ((UInt32)(answer.DataField[2]) << 8) + (answer.DataField[3]);
                if (offset != tempOffset)
                    return false;

                // Get memory contents
                data = new byte[answer.DataField.Length - 4];
                if (data.Length != count) {
                    return false;
                }
                
                Array.Copy(answer.DataField, 4, data, 0, data.Length);

                return true;
            }
        }

        /// <summary>
        /// OPENS NEW DEVICE. The method is called first to open the connection to a device. 
        /// It returns the distinguish-data from the devices, which is required in further call of the device function
        /// </summary>
        /// <param name="number">Device you want to work with</param>
        /// <param name="status">Status var to determine if all good or not in case of false returned</param>
        /// <param name="handle">Handle used for further calls</param>
        /// <returns>True if the request succeeded.</returns>
        public bool DataLogger_OpenConnection(Byte number, out byte status, out byte handle)
        {
            lock (this) {
                // only to satisfy compiler
                status = 0;
                handle = 0;

                // check communication-object
                if (!CheckCommunication()) {
                    return false;
                }

                // create messages
                CommunicationMessage message = new CommunicationMessage();  // message to send
                CommunicationMessage answer = new CommunicationMessage();   // answered message
                List<byte> data = new List<byte>();

                // build data part
                data.Add(10);                           // open device
                data.Add(number);

                // set data field of message
                message.DataField = data.ToArray();
            
                // send/receive (data logger level)
                int errorcode = m_Communication.SendWriteWithResponse(103, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode)) {
                    return false;
                }

                // get bytes
                status = answer.DataField[1];
                handle = answer.DataField[2];

                // check status
                if (!HandleStatusByte(status)) {
                    return false;
                }

                return true;
            }
        }

    /// <summary>
    /// CLOSES A HANDLE. For each handle you may open there has to be a close
    /// </summary>
    /// <param name="status">Status telling if things went well inside the fieldbus device</param>
    /// <param name="handle">Returned handle passed back by the open call</param>
    /// <returns>True if the request succeeded.</returns>
    public bool DataLogger_CloseConnection(out byte status, Byte handle)
        {
            lock (this) {
                // only to satisfy compiler
                status = 0;

                // check communication-object
                if (!CheckCommunication()) {
                    return false;
                }

                // create messages
                CommunicationMessage message = new CommunicationMessage(); // message to send
                CommunicationMessage answer = new CommunicationMessage();  // answered message
                List<byte> data = new List<byte>();

                // build data part
                data.Add(11);                           // close device
                data.Add(handle);
            
                // set data field of message
                message.DataField = data.ToArray();

                // send/receive (data logger level)
                int errorcode = m_Communication.SendWriteWithResponse(103, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode)) {
                    return false;
                }

                // get bytes
                status = answer.DataField[1];

                // check status
                if (!HandleStatusByte(status)) {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Call only via OPEN request. This requests the data logger version number
        /// </summary>
        /// <param name="version"></param>
        /// <param name="revision"></param>
        /// <returns>True if the request succeeded.</returns>
        public bool DataLogger_GetVersion(out Byte version, out Byte revision)
        {
            lock(this)
            {
                // only to satisfy compiler
                version = 0;
                revision = 0;

                // check communication-object
                if (!CheckCommunication()) {
                    return false;
                }

                // create messages
                CommunicationMessage message = new CommunicationMessage();  // message to send
                CommunicationMessage answer = new CommunicationMessage();   // answered message
                List<byte> data = new List<byte>();

                // build data part
                data.Add(0);                            // version request
            
                // set data field of message
                message.DataField = data.ToArray();

                // send/receive (data logger level)
                int errorcode = m_Communication.SendWriteWithResponse(103, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode)) {
                    return false;
                }

                // get bytes
                version = answer.DataField[1];
                revision = answer.DataField[2];

                return true;
            }
        }

        public bool DataLogger_GetStatusInfo(Byte handle, Byte command, Byte additionalParameters, out Byte status, out Byte[] answer)
        {
            lock(this)
            {
                // only to satisfy compiler
                status = 0;
                answer = null;

                // check communication-object
                if (!CheckCommunication()) {
                    return false;
                }

                // create messages
                CommunicationMessage message = new CommunicationMessage(); // message to send
                CommunicationMessage reply = new CommunicationMessage();   // answered message
                List<byte> messageField = new List<byte>();

                // build data part
                messageField.Add(14);                   // status information request
                messageField.Add(handle);
                messageField.Add(command);
                messageField.Add(additionalParameters);

                // set data field of message
                message.DataField = messageField.ToArray();
                
                // send/receive (data logger level)
                int errorcode = m_Communication.SendWriteWithResponse(103, message, reply, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode)) {
                    return false;
                }

                // get bytes
                status = reply.DataField[1];

                // check status
                if (!HandleStatusByte(status)) {
                    return false;
                }

                // Get memory contents
                answer = new byte[reply.DataField.Length - 2];
                Array.Copy(reply.DataField, 2, answer, 0, answer.Length);

                return true;
            }
        }

        public bool DataLogger_SendControlCommand(Byte handle, Byte command, Byte additionalParameters, out Byte status)
        {
            lock(this)
            {
                // only to satisfy compiler
                status = 0;

                // check communication-object
                if (!CheckCommunication()) {
                    return false;
                }

                // create messages
                CommunicationMessage message = new CommunicationMessage(); // message to send
                CommunicationMessage answer = new CommunicationMessage();  // answered message
                List<byte> messageField = new List<byte>();

                // build data part
                messageField.Add(13);                   // control request
                messageField.Add(handle);
                messageField.Add(command);
                messageField.Add(additionalParameters);
                
                // set data field of message
                message.DataField = messageField.ToArray();

                // send/receive (data logger level)
                int errorcode = m_Communication.SendWriteWithResponse(103, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode)) {
                    return false;
                }

                // get bytes
                status = answer.DataField[1];

                // check status
                if (!HandleStatusByte(status)) {
                    return false;
                }  
                
                return true;
            }
        }

        /// <summary>
        /// Requests a string (path).
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="command"></param>
        /// <param name="status"></param>
        /// <param name="path"></param>
        /// <returns>True if the request succeeded.</returns>
        public bool DataLogger_GetPath(Byte handle, Byte command, out Byte status, out String path)
        {
            lock (this) {
                // only to satisfy compiler
                status = 0;
                path = String.Empty;

                // check communication-object
                if (!CheckCommunication()) {
                    return false;
                }

                // create messages
                CommunicationMessage message = new CommunicationMessage(); // message to send
                CommunicationMessage answer = new CommunicationMessage();  // answered message
                List<byte> messageField = new List<byte>();

                // build data part
                messageField.Add(12);                   // path request
                messageField.Add(handle);
                messageField.Add(command);
            
                // set data field of message
                message.DataField = messageField.ToArray();

                // send/receive (data logger level)
                int errorcode = m_Communication.SendWriteWithResponse(103, message, answer, m_TimeoutInMs);

                // check errorcode
                if (!HandleCommErrorcode(errorcode)) {
                    return false;
                }

                // get bytes
                status = answer.DataField[1];

                // check status
                if (!HandleStatusByte(status)) {
                    return false;
                }

                // the string path is returned without the termination, so we need to parse it
                int length = 0;
                for (int i = 2; i < (answer.DataField.Length - 1); i++)
                {
                    if (answer.DataField[i] == 0)
                        break;
                    length = i;
                }

                path = Encoding.UTF8.GetString(answer.DataField, 2, length);

                return true;
            }
        }
    }
}
