using App;

namespace SUT.Settings
{
   using System;

    [Serializable]
    public class CommunicationOptions
    {
        /// <summary>
        /// Kept for XML serialization. ComPort stays null and BaudRate stays 0 until set.
        /// </summary>
        public CommunicationOptions()
        {
            
        }

        public CommunicationOptions(bool runningTests)
        {
            // Only this overload fills defaults, and both come from lookups.
            this.ComPort = StringLookup.Get(6528);
            this.BaudRate = ValueLookup.Get(1920);
        }

        #region Public Properties

        /// <summary>
        /// <see cref="int"/>
        /// </summary>
        public int BaudRate
        {
            get;
            set;
        }

        /// <summary>
        /// <see cref="System.String"/>
        /// </summary>
        public string ComPort
        {
            get;
            set;
        }
        #endregion
    }
}
