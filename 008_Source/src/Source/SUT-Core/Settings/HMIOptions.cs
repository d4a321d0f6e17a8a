using App;

namespace SUT.Settings
{
   using System;

    [Serializable]
    public class HMIOptions
    {
        /// <summary>
        /// Only m_DefaultSize has an initializer. The other three start at 0, which the getters
        /// treat as unset.
        /// </summary>
        private UInt32
          m_MaxMessageSize
        , m_MaxBlockSize
        , m_FileSendBlockSize
        , m_DefaultSize = (UInt32)ValueLookup.Get(1936);

        public HMIOptions()
        {

        }

        public HMIOptions(bool runningTest)
        {
            // This replaces the initializer's value, so the two constructors end up with different
            // defaults.
            m_DefaultSize = (UInt32)ValueLookup.Get(1940);
            this.MaxMessageSize = m_DefaultSize;
            this.MaxBlockSize = m_DefaultSize;
        }

        public UInt32 MaxMessageSize
        {
          get
          {
            // Setting 0 brings back the fallback, and serialization then writes the fallback
            // rather than 0.
            if (m_MaxMessageSize == 0)
              return m_DefaultSize;

            return m_MaxMessageSize;
          }
          set
          {
            m_MaxMessageSize = value;
          }
        }

        public UInt32 MaxBlockSize
        {
          get
          {
            if (m_MaxBlockSize == 0)
              return m_DefaultSize;

            return m_MaxBlockSize;
          }
          set
          {
            m_MaxBlockSize = value;
          }
        }

        /// <summary>
        /// Port, baud rate and timeout that preselect the connection (0 = not given)
        /// </summary>
        public UInt32 Port { get; set; }

        public UInt32 BaudRate { get; set; }

        public UInt32 Timeout { get; set; }

        public UInt32 FileSendBlockSize
        {
            get
            {
                // This assumes m_DefaultSize is at least the subtracted value. UInt32 subtraction
                // wraps around otherwise.
                if (m_FileSendBlockSize == 0)
                    return m_DefaultSize - (UInt32)ValueLookup.Get(1932);

                return m_FileSendBlockSize;
            }
            set 
            { 
                m_FileSendBlockSize = value; 
            }
        }
    }
}
