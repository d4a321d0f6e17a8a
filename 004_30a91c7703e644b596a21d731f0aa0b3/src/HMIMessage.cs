using System;

using CommInterfaces;

namespace HMI
{
    /// <summary>
    /// To be used as message parameter in HMIController.NotifyMessage
    /// </summary>
    public class HMIMessage : IProtocolMessage
    {
        /// <summary>
        /// Payload bytes. Must be non-null before framing, because HMIMessageService reads its
        /// Length.
        /// </summary>
        private byte[] m_messageData;
        /// <summary>
        /// Holds an HMIMessageTypes value (0-3), not the on-wire operator byte. HMIMessageService
        /// maps between the two.
        /// </summary>
        private byte m_messageType;
        private byte m_messageObject;


        public HMIMessage() { }

        /// <summary>
        /// Data field for HMI Message
        /// </summary>
        public byte[] DataField
        {
            get { return m_messageData; }
            set { m_messageData = value; }
        }

        /// <summary>
        /// Type for HMI Message
        /// </summary>
        public byte Type
        {
            get { return m_messageType; }
            set { m_messageType = value; }
        }

        /// <summary>
        /// Object for HMI Message
        /// </summary>
        public byte Object
        {
            get { return m_messageObject; }
            set { m_messageObject = value; }
        }


    }
}
