/*
 * Keeps a cached list of the machine's serial port names, each paired with a display name that
 * starts out as the port name itself. The PortList property rebuilds the cache whenever the names
 * reported by SerialPort.GetPortNames differ in count or membership. Display names are filled in
 * lazily: FriendlyOfPortName or ComFriendlyPortName runs a recursive registry walk under
 * SYSTEM\CurrentControlSet\Enum when none has run since the last rebuild. That walk overwrites the
 * display names of matched ports. SerPortInfo holds each port's state, including flags set during
 * the walk.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using Microsoft.Win32;

namespace App
{
    #region Cls Private, Auxiliares
    ///<summary>
    /// Keeps the list of the serial ports of the computer and the friendly names read for them from the registry.
    /// </summary>
    internal static class StringTable
    {
        //Constantes auxiliares usadas en la busqueda por el puerto correcto.
        private static List<SerPortInfo> ListaPuertos;
        /// <summary>
        /// True once the registry walk has run for the current list. A rebuild resets it, and a
        /// walk that throws still sets it, so a failed walk is not retried until the ports change.
        /// </summary>
        private static bool blnInitialized;
        static StringTable()
        {
            ListaPuertos = new List<SerPortInfo>();
            blnInitialized = false;
            GetListPorts();
        }

        private static List<SerPortInfo> PortList
        {
            get
            {
                // Every access queries the OS port names again, and a rebuild discards any
                // registry names read before it.
                if (PortsChanged())
                    GetListPorts();
                return ListaPuertos;
            }
        }

        private static bool PortsChanged()
        {
            // A count mismatch alone signals a change. Equal counts fall through to a membership
            // check, for example COM3 replaced by COM4 keeps the count but fails Contains.
            if (SerialPort.GetPortNames().Length != ListaPuertos.Count)
                return true;

            List<string> names = new List<string>(SerialPort.GetPortNames());
            foreach (SerPortInfo port in ListaPuertos)
            {
                if (!names.Contains(port.NamePort))
                    return true;
            }

            return false;
        }

        private static void GetListPorts()
        {
            blnInitialized = false;
            ListaPuertos = new List<SerPortInfo>();
            foreach (string s in SerialPort.GetPortNames())
            {
                // The display name starts as the port name, so a port the registry walk never
                // matches reports its own name as its display name.
                ListaPuertos.Add(new SerPortInfo(s, s));
            }
        }

        #region Registry Stuff
        private static void GetRegistryFriendlyNames()
        {
            try
            {
                // Var Defined Locally 
                RegistryKey keyComPorts = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum");
                // An empty subkey name tells the recursive walk to use the given key itself as the
                // starting node.
                GetRegistrySubKeysComPort(keyComPorts, string.Empty);
            }
            catch (Exception e)
            {
                string message = e.Message;
            }

            blnInitialized = true;
        } //Fin GetRegistryFriendlyNames

        private static void GetRegistrySubKeysComPort(RegistryKey keyCOMPort, string serNameSearch)
        {
            // Var Defined Locally 
            RegistryKey rKeyNOM = null;

            // On recursion the parent key is passed with a child name and the child is opened
            // here. An exception while opening ends only this branch.
            if (serNameSearch != string.Empty)
            {
                try
                {
                    rKeyNOM = keyCOMPort.OpenSubKey(serNameSearch);
                }
                catch (Exception e)
                {
                    string message = e.Message;
                    return;
                }
            }
            else
            {
                rKeyNOM = keyCOMPort;
            }

            string[] arrayValueNames = rKeyNOM.GetValueNames();

            foreach (string valueName in arrayValueNames)
            {
                // When this key has the value named by resource string 383 and its parent key has
                // the value named by resource string 400, the first value's data is taken as a
                // port name and the parent's value as its display name.
                if (valueName == ResourceLookup.GetString(383) && keyCOMPort != null)
                {
                    if (keyCOMPort.GetValue(ResourceLookup.GetString(400)) != null)
                        SetManufacuturer(rKeyNOM.GetValue(ResourceLookup.GetString(383)).ToString(), keyCOMPort.GetValue(ResourceLookup.GetString(400)).ToString());
                }
            }

            if (rKeyNOM.SubKeyCount > 0)
            {
                string[] staKeyNames = rKeyNOM.GetSubKeyNames();
                foreach (string subKeyName in staKeyNames)
                {
                    GetRegistrySubKeysComPort(rKeyNOM, subKeyName);

                    // Stops scanning siblings once every cached port has a name. Each caller level
                    // checks again after its nested call returns, so the whole walk winds down
                    // early.
                    if (AllPortsFound()) break;
                }
            }
        }

        /// <summary>
        /// Assigns the name to the first entry whose port name matches and marks it as named. A
        /// name with no matching entry is ignored.
        /// </summary>
        private static void SetManufacuturer(string portName, string friendlyName)
        {
            foreach (SerPortInfo port in PortList)
            {
                if (port.NamePort == portName)
                {
                    port.Manufacturer = friendlyName;
                    string upperName = friendlyName.ToUpper();
                    // Upper-casing makes the comparison case-insensitive. A name equal to none of
                    // the four resource strings gets DontIncludeOnScan set, and a match leaves the
                    // flag unchanged.
                    if (upperName != ResourceLookup.GetString(425)
                        && upperName != ResourceLookup.GetString(430)
                        && upperName != ResourceLookup.GetString(439)
                        && upperName != ResourceLookup.GetString(452))
                    {
                        port.DontIncludeOnScan = true;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// With an empty port list this returns true at once.
        /// </summary>
        private static bool AllPortsFound()
        {
            foreach (SerPortInfo port in PortList)
            {
                if (!port.HasManufacturer)
                    return false;
            }

            return true;
        }
        #endregion

        #region Helpers methods
        private static string[] GetListComPorts()
        {
            List<string> buffer = new List<string>();
            foreach (SerPortInfo port in PortList)
            {
                buffer.Add(port.NamePort);
            }

            return buffer.ToArray();
        }

        private static string[] GetListFriendlyPorts()
        {
            // Refreshing comes before the flag check because a rebuild clears blnInitialized and
            // replaces every entry. Refreshing after the walk would throw away the names just
            // read.
            if (PortsChanged())
                GetListPorts();
            if (!blnInitialized)
                GetRegistryFriendlyNames();

            List<string> buffer = new List<string>();
            foreach (SerPortInfo port in PortList)
            {
                buffer.Add(port.Manufacturer);
            }

            return buffer.ToArray();
        }

        /// <summary>
        /// Gets the port name that has the given friendly name.
        /// </summary>
        /// <param name="friendlyName">The friendly name.</param>
        /// <returns></returns>
        public static string PortNameOfFriendly(string friendlyName)
        {
            foreach (SerPortInfo port in PortList)
            {
                // Returns the first match, or empty when none matches. It never starts the
                // registry walk itself, so until a walk has run the display names equal the port
                // names.
                if (port.Manufacturer == friendlyName)
                    return port.NamePort;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the friendly name of the port name.
        /// </summary>
        /// <param name="portName">The port name.</param>
        /// <param name="found">The flag of the port.</param>
        /// <returns></returns>
        public static string FriendlyOfPortName(string portName, out bool found)
        {
            found = false;
            if (!blnInitialized)
                GetRegistryFriendlyNames();

            foreach (SerPortInfo port in PortList)
            {
                if (port.NamePort == portName)
                {
                    // found carries the matched port's DontIncludeOnScan flag, not just whether
                    // the port exists. An unknown port gives an empty string with found false.
                    found = port.DontIncludeOnScan;
                    return port.Manufacturer;
                }
            }

            return string.Empty;
        }
        #endregion

        /// <summary>
        /// Gets the names of the com ports.
        /// </summary>
        /// <returns></returns>
        public static string[] ComPort
        {
            get
            {
                return GetListComPorts();
            }
        }

        /// <summary>
        /// Gets the friendly names of the com ports.
        /// </summary>
        public static string[] ComFriendlyPortName
        {
            get
            {
                return GetListFriendlyPorts();
            }
        }
    }
    #endregion

    #region Clases Privadas

    /// <summary>
    /// Holds one port's name, its display name and two flags. Setting Manufacturer also marks the
    /// entry as named, and AllPortsFound reads that mark through HasManufacturer.
    /// </summary>
    class SerPortInfo
    {
        private bool searchInRegistry;
        private bool DontIncludeInSearchResult;
        private string _namePort = String.Empty;
        private string _manufacturer = String.Empty;

        /// <summary>
        /// GetListPorts passes the port name for both arguments, so the display name starts equal
        /// to the port name.
        /// </summary>
        public SerPortInfo(string clave, string port)
        {
            _namePort = clave; _manufacturer = port;
        }

        public string NamePort { get { return _namePort; } }
        public string Manufacturer { set { _manufacturer = value; searchInRegistry = true; } get { return _manufacturer; } }
        public bool DontIncludeOnScan { set { DontIncludeInSearchResult = value; } get { return DontIncludeInSearchResult; } }
        public bool HasManufacturer { get { return searchInRegistry; } }
    }

    #endregion //Clases Privadas
}
