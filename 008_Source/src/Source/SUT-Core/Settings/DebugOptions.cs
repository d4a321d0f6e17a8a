using App;

namespace SUT.Settings
{
   using System;

    [Serializable]
    public class DebugOptions
    {
        /// <summary>
        /// Both flags stay false here, and XML deserialization goes through this constructor.
        /// </summary>
        public DebugOptions()
        {

        }

        public DebugOptions(bool runningTests)
        {
            // Any nonzero lookup value enables the flag.
            this.LogActive = ValueLookup.Get(1924) != 0;
            this.KeepMode = ValueLookup.Get(1928) != 0;
        }

        #region Public Properties

        public bool LogActive
        {
            get;
            set;
        }

        public bool KeepMode
        {
            get;
            set;
        }
        #endregion
        
    }
}
