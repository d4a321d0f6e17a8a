using System;
using CommInterfaces.BufferInterfaces;

namespace CommUtils
{
    /// <summary>
    /// Double buffer class. Contains two buffers and alternates these buffers when changed.
    /// </summary>
    public class DoubleBuffer
    {
        //private fields       
        private MessageBuffer m_msgBufferOne;
        private MessageBuffer m_msgBufferTwo;        
        private Boolean m_bChangeBuffer;                
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public DoubleBuffer()
        {
            // create buffers
            this.m_msgBufferOne = new MessageBuffer();
            this.m_msgBufferTwo = new MessageBuffer();
            // set bool value
            this.m_bChangeBuffer = false;
        }               

        /// <summary>
        /// Getter for active read buffer.
        /// </summary>
        public MessageBuffer ActiveReadBuffer
        {
            get
            {
                if (m_bChangeBuffer)
                    return this.m_msgBufferOne;
                else
                    return this.m_msgBufferTwo;
            }
        }

        /// <summary>
        /// Getter for active write buffer.
        /// </summary>
        public MessageBuffer ActiveWriteBuffer
        {
            get
            {
                if (m_bChangeBuffer)
                    return this.m_msgBufferTwo;
                else
                    return this.m_msgBufferOne;
            }
        }

        /// <summary>
        /// Getter for switch buffer.
        /// </summary>
        public Boolean ChangeBuffer
        {
            get { return this.m_bChangeBuffer; }
        }
        
        /// <summary>
        /// Updates buffers.
        /// </summary>
        public void Update()
        {
            // Update the buffer states.
            lock (m_msgBufferOne)
            {
                lock (m_msgBufferTwo)
                {
                    // toggle the bool value
                    if (m_bChangeBuffer)
                        m_bChangeBuffer = false;
                    else
                        m_bChangeBuffer = true;
                }
            }
        }
    }
}
