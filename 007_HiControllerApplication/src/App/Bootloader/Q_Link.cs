using System;

namespace App.Bootloader
{
    /// <summary>
    /// Data Object that is serialized to a byte frame
    /// </summary>
    public class Packet
    {
        /// <summary>
        /// Length of the data
        /// </summary>
        public ushort PayloadLength
        {
            get { return (ushort)m_Data.Length; }
        }

        /// <summary>
        /// Data in byte format
        /// </summary>
        public byte[] Payload
        {
            get { return m_Data; }
        }

        /// <summary>
        /// Serializes the data
        /// </summary>
        /// <returns>Updated Data array</returns>
        public byte[] Serialize()
        {
            uint index = 0;

            byte[] block = new byte[4 + PayloadLength + 1];

            // Type is located at the start of a frame
            block[index++] = (byte)m_Command;

            // Flags are located on the second byte of a frame
            block[index++] = (byte)m_Device;

            // protocol dependent fields
            block[index++] = (byte)(PayloadLength >> 8);
            block[index++] = (byte)PayloadLength;

            for (int i = 0; i < PayloadLength; i++)
            {
                block[index++] = m_Data[i];
            }
            // Finally, set the checksum of the frame (always located
            // at the end of the frame)
            block[block.Length - 1] = m_FCSAlgo.ComputeChecksum(block, (uint)(block.Length - 1));

            return block;
        }

        /// <summary>
        /// Checksum for the Data
        /// </summary>
        public byte Checksum
        {
            get
            {
                byte[] serializedData = Serialize();

                // The checksum is always in the last byte
                byte checksum = serializedData[serializedData.Length - 1];

                return checksum;
            }
        }

        private byte m_Command;
        private byte m_Device;

        /// <summary>
        /// Gets the flags
        /// </summary>
        public byte Flags
        {
            get { return m_Device; }
        }

        private byte[] m_Data;
        ChecksumCalculator m_FCSAlgo = new ChecksumCalculator();

        #region Constructors

        /// <summary>
        /// Constructor for the class Packet
        /// </summary>
        /// <param name="type">type</param>
        /// <param name="flags">flags</param>
        /// <param name="payload">payload</param>
        public Packet(byte type, byte flags, byte[] payload)
        {
            m_Command = type;
            m_Device = flags;
            m_Data = payload;
        }
        #endregion

        #region Miscellaneous

        /// <summary>
        /// Gets the type
        /// </summary>
        public byte Type
        {
            get { return m_Command; }
        }
        #endregion
    }

    /// <summary>
    /// Message kinds
    /// </summary>
    public enum MessageKind
    {
        Kind1 = 1,
        Kind2 = 2,
        Kind3 = 3,
        Kind4 = 4,
        Kind5 = 5,
        Kind6 = 6,
        Kind7 = 7,
    }

    /// <summary>
    /// Handler for debug information
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="debugInfo">debug information</param>
    public delegate void DebugInfoHandler(object sender, string debugInfo);

    /// <summary>
    /// Message channel
    /// </summary>
    [Obsolete("Not used anymore because of obfuscation", true)]
    public interface IMessageChannel
    {
        void SendMessage(byte[] message, string source, string destination, string subject, string channel, string context);

        void Disconnect();

        void ReceiveData(byte[] data, string sender, string channel);

        object Request(string command, byte[] data, string sender, string channel);

        void Register(string name, string target);

        void Unregister(string name, string target);

        string GetName(int index);

        int GetCode(int index);

        event DebugInfoHandler DebugMessage;

        bool IsConnected
        {
            get;
        }

        string Address
        {
            get;
        }

        uint Timeout
        {
            get;
        }

        uint Limit
        {
            get;
        }

        bool IsEnabled
        {
            set;
        }

        uint BufferSize
        {
            get;
            set;
        }

        bool KeepAlive
        {
            get;
            set;
        }
    }

    // ======================================================
    #region bootloader related protocol enums 
    // ======================================================

    /// <summary>
    /// Status codes
    /// </summary>
    public enum StatusCode
    {
        Status1 = 1,

        Status2 = 2,

        Status3 = 3,

        Status4 = 4,

        Status5 = 5,

        Status6 = 6,

        Status7 = 7,

        Status30 = 30,

        Status31 = 31,

        Status32 = 32,

        Status60 = 60,

        Status61 = 61,

        Status62 = 62,

        Status63 = 63,

        Status64 = 64,

        Status65 = 65,
    }

    /// <summary>
    /// Opcodes
    /// </summary>
    public enum Opcode
    {
        Op69 = 0x45,

        Op80 = 0x50,

        Op0 = 0x00,

        Op1 = 0x01,

        Op2 = 0x02,

        Op3 = 0x03,

        Op4 = 0x04,
    }

    /// <summary>
    /// Priorities
    /// </summary>
    public enum Priority
    {
        Priority6 = 6,

        Priority21 = 21,

        Priority16 = 16,

        Priority22 = 22,

        Priority17 = 17,

        Priority18 = 18,
    }

    /// <summary>
    /// Transfer modes
    /// </summary>
    public enum TransferMode
    {
        Mode0 = 0x00,

        Mode1 = 0x01,

        Mode2 = 0x02,

        Mode6 = 0x06,

        Mode8 = 0x08,
    }
    #endregion
}
