/*
 * Holds serial-port connection settings with their defaults and option lists, and maps OS port
 * names such as COM3 to display names read from the Windows registry. SerialPortSettings passes
 * name lookups to the static SerialPortNameManager. That manager caches one SerialPortName per
 * port from SerialPort.GetPortNames and rebuilds the cache whenever the number of ports changes.
 * Friendly names are filled in lazily: the first request for them walks
 * HKLM\SYSTEM\CurrentControlSet\Enum and appends each name found to its port's entry. A ready flag
 * then stops further walks until the cache is rebuilt.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;

namespace Serial
{
    public class SerialPortSettings
    {        
        /// <summary>
        /// Defaults give 9600 baud, 8 data bits, no parity and one stop bit; nothing here checks
        /// later assigned values against the option arrays below.
        /// </summary>
        private string m_sPortName = "COM1";
        private int m_iBaudRate = 9600;
        private Parity m_parity = Parity.None;
        private int m_iDataBits = 8;
        private StopBits m_stopBits = StopBits.One;
        private int m_iReadTimeout = 500;
        private int m_iWriteTimeout = 500;

        /// <summary>
        /// The option getters return these arrays by reference, so a caller that writes into one
        /// changes the choices every later caller sees.
        /// </summary>
        private int[] m_baudrateOptions = new int[] { 9600, 19200, 38400, 57600, 115200, 230400, 460800 };
        private Parity[] m_parityOptions = new Parity[] { Parity.Even, Parity.Mark, Parity.None, Parity.Odd, Parity.Space };
        private int[] m_databitsOptions = new int[] { 5, 6, 7, 8 };
        private StopBits[] m_stopbitsOptions = new StopBits[] { StopBits.One, StopBits.OnePointFive, StopBits.Two };
        private int[] m_readTimeoutOptions = new int[] { 500 };
        private int[] m_writeTimeoutOptions = new int[] { 500 };

        /// <summary>
        /// Returns String.Empty when no entry's current friendly name matches, and does not start
        /// the registry search, so before a search it only matches bare port names.
        /// </summary>
        public string GetSerialPortName(string friendlyName)
        {
            return SerialPortNameManager.GetPortName(friendlyName);
        }

        /// <summary>
        /// Starts the registry search on first use, then returns the combined name such as "COM3:
        /// &lt;registry FriendlyName&gt;", or String.Empty for a port not in the cache.
        /// </summary>
        public string GetSerialPortFriendlyName(string portName)
        {
            return SerialPortNameManager.GetFriendlyName(portName);
        }

        public string PortName
        {
            get { return m_sPortName; }
            set { m_sPortName = value; }
        }

        public int BaudRate
        {
            get { return m_iBaudRate; }
            set { m_iBaudRate = value; }
        }

        public Parity Parity
        {
            get { return m_parity; }
            set { m_parity = value; }
        }

        public int DataBits
        {
            get { return m_iDataBits; }
            set { m_iDataBits = value; }
        }

        public StopBits StopBits
        {
            get { return m_stopBits; }
            set { m_stopBits = value; }
        }

        public int ReadTimeout
        {
            get { return m_iReadTimeout; }
            set { m_iReadTimeout = value; }
        }

        public int WriteTimeout
        {
            get { return m_iWriteTimeout; }
            set { m_iWriteTimeout = value; }
        }

        public int[] BaudRateOptions
        {
            get { return m_baudrateOptions; }
        }

        public Parity[] ParityOptions
        {
            get { return m_parityOptions; }
        }

        public int[] DataBitsOptions
        {
            get { return m_databitsOptions; }
        }

        public StopBits[] StopBitsOptions
        {
            get { return m_stopbitsOptions; }
        }

        public int[] ReadTimeoutOptions
        {
            get { return m_readTimeoutOptions; }
        }

        public int[] WriteTimeoutOptions
        {
            get { return m_writeTimeoutOptions; }
        }

        /// <summary>
        /// Each read re-queries the OS port list and may rebuild the cache.
        /// </summary>
        public string[] SerialPortNames
        {
            get { return SerialPortNameManager.PortNames; }
        }

        public string[] SerialPortFriendlyNames
        {
            get { return SerialPortNameManager.FriendlyNames; }
        }       
    }


    internal static class SerialPortNameManager
    {
        private static List<SerialPortName> m_serialPortNames = new List<SerialPortName>();
        /// <summary>
        /// Set once a registry search finishes, even if it failed; Init clears it so rebuilt
        /// entries get searched again.
        /// </summary>
        private static bool m_friendlyNamesReady = false;

        public static string[] PortNames
        {
            get { return GetPortNames(); }
        }

        public static string[] FriendlyNames
        {
            get 
            {
                if (!m_friendlyNamesReady)
                {
                    FindFriendlyNames();
                }

                return GetFriendlyNames(); 
            }
        }

        private static List<SerialPortName> SerialPortNames
        {
            get
            {
                // Only the count is compared, so if one port is swapped for another and the count
                // stays the same, the old list is kept.
                if (SerialPort.GetPortNames().Length != m_serialPortNames.Count)
                {
                    Init();
                }

                return m_serialPortNames;
            }
        }

        static SerialPortNameManager()
        {            
            Init();            
        }

        private static void Init()
        {
            m_friendlyNamesReady = false;
            // A fresh list drops any friendly names gathered earlier, which is why the ready flag
            // is cleared first.
            m_serialPortNames = new List<SerialPortName>();
         
            string[] portnames = SerialPort.GetPortNames();

            foreach (string stmp in portnames)
            {
                // The friendly name starts as the port name, so lookups work before any search and
                // the appended form reads "COM3: ...".
                m_serialPortNames.Add(new SerialPortName(stmp, stmp));
            }
        }
        
        private static void FindFriendlyNames()
        {
            // Any exception from the registry walk is swallowed, which leaves the friendly names
            // as bare port names.
            try
            {
                Microsoft.Win32.RegistryKey lm = Microsoft.Win32.Registry.LocalMachine;
                Microsoft.Win32.RegistryKey enumKey = lm.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum");
                SearchFriendlyNamesFromRegistry(enumKey, String.Empty);
            }
            catch (Exception e)
            {
                string s = e.Message;
            }

            // Set even after a failure, so later calls do not repeat the walk.
            m_friendlyNamesReady = true;
        }

        /// <summary>
        /// Depth-first walk that pairs a key's PortName value with the FriendlyName value of that
        /// key's parent.
        /// </summary>
        private static void SearchFriendlyNamesFromRegistry(Microsoft.Win32.RegistryKey parentKey, string subKey)
        {
            Microsoft.Win32.RegistryKey desiredKey = null;

            // An empty subKey means parentKey itself is the starting key, as in the first call
            // from FindFriendlyNames.
            if(!subKey.Equals(String.Empty))
            {
                try
                {
                    desiredKey = parentKey.OpenSubKey(subKey);
                }
                catch(Exception e)
                {
                    string s = e.Message;                
                    return;
                }
            }
            else
            {
                desiredKey = parentKey;
            }

            string[] valnames = desiredKey.GetValueNames();

            foreach (string val in valnames)
            {
                // Example: if a key holds FriendlyName and its child holds PortName=COM3, visiting
                // the child records that FriendlyName for COM3.
                if (val.Equals("PortName") && parentKey != null && (parentKey.GetValue("FriendlyName") != null))
                {
                    SetFriendlyName(desiredKey.GetValue("PortName").ToString(), parentKey.GetValue("FriendlyName").ToString());
                }
            }

            if (desiredKey.SubKeyCount > 0)
            {
                foreach (string skey in desiredKey.GetSubKeyNames())
                {
                    SearchFriendlyNamesFromRegistry(desiredKey, skey);

                    // Stops visiting siblings once every cached port has a name; because each
                    // level runs this check after its child returns, the stop spreads up the whole
                    // recursion.
                    if (FriendlyNamesReady())
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first entry with an equal port name is updated; names not in the cache are
        /// ignored.
        /// </summary>
        private static void SetFriendlyName(string portName, string friendlyName)
        {
            foreach (SerialPortName jtmp in SerialPortNames)
            {
                if (jtmp.PortName.Equals(portName))
                {
                    jtmp.FriendlyName = friendlyName;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns true for an empty port list, so with no ports the walk follows only the first
        /// subkey at each level.
        /// </summary>
        private static bool FriendlyNamesReady()
        {
            foreach (SerialPortName jtmp in SerialPortNames)
            {
                if (!jtmp.FriendlyNameUpdated)
                {
                    return false;
                }
            }

            return true;
        }       

        private static string[] GetPortNames()
        {
            List<string> portnames = new List<string>();

            foreach (SerialPortName jtmp in SerialPortNames)
            {
                portnames.Add(jtmp.PortName);
            }

            return portnames.ToArray();
        }

        private static string[] GetFriendlyNames()
        {
            List<string> portnames = new List<string>();

            foreach (SerialPortName jtmp in SerialPortNames)
            {
                portnames.Add(jtmp.FriendlyName);
            }

            return portnames.ToArray();
        }

        public static string GetPortName(string friendlyName)
        {
            foreach (SerialPortName jtmp in SerialPortNames)
            {
                if (jtmp.FriendlyName.Equals(friendlyName))
                {
                    return jtmp.PortName;
                }
            }

            return String.Empty;
        }

        public static string GetFriendlyName(string portName)
        {
            if (!m_friendlyNamesReady)
            {
                FindFriendlyNames();
            }

            foreach (SerialPortName jtmp in SerialPortNames)
            {
                if (jtmp.PortName.Equals(portName))
                {
                    return jtmp.FriendlyName;
                }
            }

            return String.Empty;
        }
    }

    internal class SerialPortName
    {
        private bool m_friendlyNameUpdated = false;
        private string m_portName = String.Empty;
        private string m_friendlyName = String.Empty;
                
        public SerialPortName(string portName, string friendlyName)
        {
            m_portName = portName;
            m_friendlyName = friendlyName;
        }

        public string PortName
        {
            get { return m_portName; }
        }

        /// <summary>
        /// The setter appends rather than replaces: entry "COM3" set to "USB Serial Port (COM3)"
        /// becomes "COM3: USB Serial Port (COM3)", and setting it again adds a second suffix.
        /// </summary>
        public string FriendlyName
        {
            get { return m_friendlyName; }
            set 
            {
                m_friendlyName = m_friendlyName + ": " + value;
                m_friendlyNameUpdated = true; 
            }
        }

        /// <summary>
        /// Lets the registry walk tell when every port has been named.
        /// </summary>
        public bool FriendlyNameUpdated
        {
            get { return m_friendlyNameUpdated; }
        }
    }
}
