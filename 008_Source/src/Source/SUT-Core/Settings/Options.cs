namespace SUT.Settings
{
   using System;
   using System.Xml.Serialization;

    /// <summary>
    /// Class for holding User's settings configuration
    /// </summary>
    [Serializable]
    [XmlRoot("UserOptions")]
    public class Options
    {
        /// <summary>
        /// Public fields are serialized as XML elements. Elements missing from the input keep these
        /// parameterless-constructed instances.
        /// </summary>
        public CommunicationOptions CommOptions = new CommunicationOptions();
        public DebugOptions DebugOptions = new DebugOptions();
        public HMIOptions HMIOptions = new HMIOptions();
        public GeneralOptions GeneralOptions = new GeneralOptions();
        
        public Options()
        { 
        
        }

        /// <summary>
        /// Creates the options filled with default values
        /// </summary>
        /// <param name="runningTests"></param>
        public Options(bool runningTests)
        {
            // Field initializers have already run, so these lines replace the empty instances with
            // default-filled ones.
            this.CommOptions = new CommunicationOptions(runningTests);
            this.DebugOptions = new DebugOptions(runningTests);
            this.GeneralOptions = new GeneralOptions(runningTests);
            this.HMIOptions = new HMIOptions(runningTests);
        }
    }
}
