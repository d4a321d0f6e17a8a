/*
 * Holds one set of serial port parameters together with the fixed lists of values a user may
 * choose from, and forwards port names, descriptions and setting strings to StringTable. The
 * parameter properties are plain get and set pairs with no validation, and the option properties
 * hand out the arrays stored in this instance.
 */
using System.IO.Ports;
using System;

namespace App
{
    /// <summary>
    /// The constructor's argument is accepted and discarded; the attribute stores nothing.
    /// </summary>
    public class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }

    }

    //----------------------------------------------------------------------------
    // Serial port settings and the options available for them
    //------------------------
    public class PortSettings
    {
        //-----------------------------------------------------------------
        // Get all avialable com ports in sting array
        public string[] PortNames
        {
            // Fetched from StringTable on each read rather than cached in this instance.
            get { return StringTable.AvailablePorts; }
        }
        // Get all default settings in sting array
        public string[] PortDescriptions
        {
            get { return StringTable.PortSettings; }
        }
        #region Member Variables
        private string m_portName;      // Name of the port to connect to.  i.e. COM1, COM2
        private int m_baudRate;         // Current baud rate;
        private Parity m_parity;        // Type of error checking
        private int m_dataBits;         // Number of data bits
        private StopBits m_stopBits;    // Number of stop bits
        private int m_bufferSize;
        private int m_timeOut;          // Number of mSecs before a timeout on a read/write operation
        // Available Parameter Arrays
        private int[] m_portBaudRates = new int[18] { 110, 150, 300, 600, 1200, 2400, 4800, 9600, 14400, 19200, 38400, 56000, 57600, 115200, 128000, 256000, 921600, 1000000 };
        /// <summary>
        /// These option arrays are created per instance; the baud rate list just above holds
        /// eighteen values, from 110 to 1000000.
        /// </summary>
        private Parity[] m_portParity = new Parity[] { Parity.None, Parity.Even, Parity.Mark, Parity.Odd, Parity.Space };
        private int[] m_portDataBits = new int[] { 7, 8 };
        private StopBits[] m_portStopBits = new StopBits[] { StopBits.One, StopBits.OnePointFive, StopBits.Two };
        private int[] m_bufferSizes = new int[] { 2048, 4096, 8192 };
        private int[] m_timeouts = new int[] { 200, 500, 1000, 2000 };

        #endregion
        // Settings

        //-----------------------------------------------------------------
        // Apply the settings
        public String Translate(String sMessage)
        {
            // Delegates entirely to StringTable; this instance's own fields are neither read nor
            // changed.
            return StringTable.SetSerialPortSettings(sMessage);
        }
        //-----------------------------------------------------------------
        // Check the string to get settings
        public String TranslateChecked(String sMessage, out bool bInParm)
        {
            // The out flag is passed straight through from StringTable.IsValidSetting to the
            // caller.
            return StringTable.IsValidSetting(sMessage, out bInParm);
        }

        //-----------------------------------------------------------------
        // Check the string to get settings
        public String TranslateFlagged(String sMessage)
        {
            bool bDummy = false;
            // Same check as TranslateChecked, but the out flag is thrown away and only the
            // returned string is kept.
            return StringTable.IsValidSetting(sMessage, out bDummy);
        }
        #region Port Parameters

        public string PortName
        {
            get { return m_portName; }
            set { m_portName = value; }
        }

        public int BaudRate
        {
            get { return m_baudRate; }
            set { m_baudRate = value; }
        }

        public Parity Parity
        {
            get { return m_parity; }
            set { m_parity = value; }
        }

        public int DataBits
        {
            get { return m_dataBits; }
            set { m_dataBits = value; }
        }

        public StopBits StopBits
        {
            get { return m_stopBits; }
            set { m_stopBits = value; }
        }

        /// <summary>
        /// This property reads and writes the m_bufferSize field, and its option list comes from
        /// m_bufferSizes.
        /// </summary>
        public int ReadTimeout
        {
            get { return m_bufferSize; }
            set { m_bufferSize = value; }
        }

        public int WriteTimeout
        {
            get { return m_timeOut; }
            set { m_timeOut = value; }
        }
        #endregion

        #region Available Port Parameters
        //------------------
        public int[] BaudRateOptions
        {
            // Returns the stored array itself, so a caller that changes an element changes the
            // options of this instance.
            get { return m_portBaudRates; }
        }

        public Parity[] ParityOptions
        {
            get { return m_portParity; }
        }

        public int[] DataBitsOptions
        {
            get { return m_portDataBits; }
        }

        public StopBits[] StopBitsOptions
        {
            get { return m_portStopBits; }
        }

        public int[] ReadTimeoutOptions
        {
            // Offers the values 2048, 4096 and 8192 as the choices for ReadTimeout.
            get { return m_bufferSizes; }
        }

        public int[] WriteTimeoutOptions
        {
            get { return m_timeouts; }
        }

        #endregion
    }
}
