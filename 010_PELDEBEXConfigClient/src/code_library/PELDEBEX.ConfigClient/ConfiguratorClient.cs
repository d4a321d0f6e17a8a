/*
 * Wraps a native 64-bit configurator library that scans the network for targets over UDP and
 * reports each one found. The constructor initializes the library and creates the callback
 * delegate. SendScanRequest runs two phases for each IPv4 address of the local machine: a
 * broadcast scan, then a multicast scan. After each phase it polls m_ScanLock until the callback
 * clears it or the wait times out. ScanRequestCallback sets and clears that same flag and raises
 * ScanRequestEvent for each target found, and Close waits on the flag before deinitializing the
 * library.
 */
namespace ConfigClient
{
    using System;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Net;
    using System.Collections.Generic;

    public class ConfiguratorClientWrapp64 : IConfiguratorClient
    {
        /// <summary>
        /// Codes the native callback passes in; ScanRequestCallback acts only on CALLBACK_START,
        /// CALLBACK_END and CALLBACK_NEW_TARGET_FOUND and ignores the rest. CALLBACK_START (10) is
        /// also used as the millisecond poll interval in the wait loops.
        /// </summary>
        public const int CALLBACK_START = 10;
        public const int CALLBACK_NEW_TARGET_FOUND = 20;
        public const int CALLBACK_CONFIGURATION_EXISTS = -20;
        public const int CALLBACK_CONFIGURATION_SUCCESSFUL = 40;
        public const int CALLBACK_CONFIGURATION_FAILED = -40;
        public const int CALLBACK_USERCONFIGURATION_SUCCESSFUL = 60;
        public const int CALLBACK_USERCONFIGURATION_FAILED = -60;
        public const int CALLBACK_PONG = 80;
        public const int CALLBACK_PONG_FAILED = -80;
        public const int CALLBACK_REBOOTED = 90;
        public const int CALLBACK_REBOOT_FAILED = -90;
        public const int CALLBACK_PROTOCOL_SUCCESSFUL = 110;
        public const int CALLBACK_PROTOCOL_FAILED = -100;
        public const int CALLBACK_END = 100;
        /// <summary>
        /// SendScanRequest returns SCANNING_NOT_FINISHED when m_ScanLock is already set.
        /// </summary>
        public const int UDP_SOCKET_ERROR = -1;
        public const int UDP_WRITE_ERROR = -2;
        public const int SCANNING_NOT_FINISHED = -6;
        /// <summary>
        /// Length of each filter's char array; SetMessageFilters copies at most this many
        /// characters of an ID.
        /// </summary>
        public const int DEFSIZE = 256;

        /// <summary>
        /// Several result codes share values (0 and -1), so a returned number does not identify one
        /// constant.
        /// </summary>
        public const int CONFIGURATION_SETUP_SUCCESSFUL = 0;
        public const int NO_CONFLICTS = 0;
        public const int CONFLICT = 1;
        public const int INVALID_CONFIGURATION_ID = -1;
        public const int INVALID_DATA = -2;
        public const int ILLEGAL_INDEX = -3;
        public const int ID_NOT_FOUND = -4;
        public const int CONFLICT_ARRAY_TOO_SMALL = -1;
        public const int TARGET_ARRAY_TOO_SMALL = -1;
        public const int SIZE_NOT_VALID = -1;
        public const int INTERNAL_MEMORY_ERROR = -10;
        public const int PARAMETER_NULL = -11;
        public const int TIMEOUT = -20;


        /// <summary>
        /// Signature the native library uses to report scan progress and found targets.
        /// </summary>
        private delegate void ScanRequestCallbackType(IntPtr target, int code, int status);
        public event ScanRequestEventHandler ScanRequestEvent;

        /// <summary>
        /// Kept in a field so the delegate handed to native code stays reachable and is not garbage
        /// collected while the library can still call it.
        /// </summary>
        private ScanRequestCallbackType m_SRCallBack;

        /// <summary>
        /// Per-phase wait limit: 2500 / 10 gives 250 polls of 10 ms each.
        /// </summary>
        private ushort m_timeoutMs = 2500;
        /// <summary>
        /// Shared by SendScanRequest, ScanRequestCallback, ISScanning and Close; true while a scan
        /// phase is in progress.
        /// </summary>
        private bool m_ScanLock = false;
        /// <summary>
        /// Makes Close run the deinitialization only once.
        /// </summary>
        private bool m_Closed = false;

        [System.Runtime.InteropServices.DllImport("configuratorclie64.dll", EntryPoint = "InitializeLib")]
        private static extern int DLLInitializeLib();

        [System.Runtime.InteropServices.DllImport("configuratorclie64.dll", EntryPoint = "DeinitializeLib")]
        private static extern int DLLDeinitializeLib();

        [System.Runtime.InteropServices.DllImport("configuratorclie64.dll", EntryPoint = "SendScanRequest")]
        private static extern int DLLSendScanRequest(ScanRequestCallbackType callback);

        [System.Runtime.InteropServices.DllImport("configuratorclie64.dll", EntryPoint = "RemoveAllConfigurations")]
        private static extern void DLLRemoveAllConfigurations();

        [System.Runtime.InteropServices.DllImport("configuratorclie64.dll", EntryPoint = "SetMessageFilter")]
        private static extern int DLLSetMessageFilter(ConfiguratorClientWrapper.BrandIDType[] IDs, int count);

        [System.Runtime.InteropServices.DllImport("configuratorclie64.dll", EntryPoint = "SetResponseRequestPacket")]
        private static extern void DLLSetResponseRequestPacket(byte response);

        [System.Runtime.InteropServices.DllImport("configuratorclie64.dll", EntryPoint = "SetSourceAddress")]
        private static extern int DLLSetSourceAddress(
            IntPtr sourceAddress,
            byte size
            );

        [System.Runtime.InteropServices.DllImport("configuratorclie64.dll", EntryPoint = "SetDestinationAddress")]
        private static extern int DLLSetDestinationAddress(
            IntPtr destinationAddress,
            byte size
            );

        [System.Runtime.InteropServices.DllImport("configuratorclie64.dll", EntryPoint = "SetTargetResponseAddress")]
        private static extern int DLLSetTargetResponseAddress(
            IntPtr address,
            Int32 size,
            Int32 port
            );

        /// <summary>
        /// Throws unless InitializeLib returns 0, so a constructed object always has an initialized
        /// library.
        /// </summary>
        public ConfiguratorClientWrapp64()
        {
            if (DLLInitializeLib() != ConfiguratorClientWrapp64.CONFIGURATION_SETUP_SUCCESSFUL)
            {
                throw new Exception("Failed to initialize configuration client.");
            }

            m_SRCallBack = new ScanRequestCallbackType(ScanRequestCallback);
        }

        /// <summary>
        /// Ensures the library is deinitialized if the caller never called Close; m_Closed prevents
        /// a second deinitialization.
        /// </summary>
        ~ConfiguratorClientWrapp64()
        {
            Close();
        }

        /// <summary>
        /// Returns -1 for a null list, otherwise the native result. Each ID becomes a 256-char
        /// array: "AB" gives 'A', 'B' and 254 default '\0' chars. Longer IDs are cut at 256
        /// characters. An empty list passes a zero-length array with count 0.
        /// </summary>
        public int SetMessageFilters(IList<string> IDs)
        {
            if (IDs == null)
            {
                return -1;
            }

            var filters = new ConfiguratorClientWrapper.BrandIDType[IDs.Count];
            for (var i = 0; i < IDs.Count; i++)
            {
                filters[i] = new ConfiguratorClientWrapper.BrandIDType();
                filters[i].BrandID = new char[ConfiguratorClientWrapp64.DEFSIZE];
                for (var chrI = 0; chrI < filters[i].BrandID.Length; chrI++)
                {
                    if (chrI < IDs[i].Length)
                    {
                        filters[i].BrandID[chrI] = IDs[i][chrI];
                    }
                }
            }

            return DLLSetMessageFilter(filters, filters.Length);
        }

        public void RemoveAllConfigurations()
        {
            DLLRemoveAllConfigurations();
        }

        /// <summary>
        /// Blocks the caller for up to about 5 s per IPv4 address, covering two 2.5 s phases. It
        /// returns 0 whatever the native calls report, and returns 0 without sending anything if
        /// the host has no IPv4 address.
        /// </summary>
        public int SendScanRequest()
        {
            Byte[] srcIp = null;
            Byte[] dstIp = null;

            if (m_ScanLock == false)
            {
                foreach (var hostAddress in Dns.GetHostEntry(Environment.MachineName).AddressList)
                {
                    if (hostAddress.AddressFamily == AddressFamily.InterNetwork)
                    {
                        // First phase: response flag 0, with the limited-broadcast address as the
                        // destination.
                        DLLSetResponseRequestPacket(0);
                        // The lock is set before sending so the wait loop below holds even before
                        // CALLBACK_START arrives; CALLBACK_END clears it.
                        m_ScanLock = true;
                        srcIp = ConvertIP(hostAddress.ToString());
                        dstIp = ConvertIP("255.255.255.255");
                        // The native setters take 4-byte unmanaged buffers holding the address
                        // bytes.
                        IntPtr sourceIP = System.Runtime.InteropServices.Marshal.AllocHGlobal(4);
                        System.Runtime.InteropServices.Marshal.Copy(srcIp, 0, sourceIP, 4);
                        IntPtr destinationIP = System.Runtime.InteropServices.Marshal.AllocHGlobal(4);
                        System.Runtime.InteropServices.Marshal.Copy(dstIp, 0, destinationIP, 4);
                        DLLSetSourceAddress(sourceIP, 4);
                        DLLSetDestinationAddress(destinationIP, 4);
                        DLLSendScanRequest(m_SRCallBack);

                        var i = 0;
                        // Loops until the callback clears m_ScanLock or 250 polls (about 2500 ms)
                        // pass.
                        while (m_ScanLock && i < m_timeoutMs / ConfiguratorClientWrapp64.CALLBACK_START)
                        {
                            i++;
                            System.Threading.Thread.Sleep(ConfiguratorClientWrapp64.CALLBACK_START);
                        }

                        // Reports i × 10 ms; for example, 37 polls print "Waited 370ms".
                        Console.WriteLine("Waited " + ((i) * ConfiguratorClientWrapp64.CALLBACK_START) + "ms for broadcast.");

                        // Second phase re-arms the lock, because the first phase ended with it
                        // either cleared by CALLBACK_END or still set after a timeout.
                        m_ScanLock = true;
                        srcIp = ConvertIP(hostAddress.ToString());
                        dstIp = ConvertIP("239.6.53.80");
                        sourceIP = System.Runtime.InteropServices.Marshal.AllocHGlobal(4);
                        System.Runtime.InteropServices.Marshal.Copy(srcIp, 0, sourceIP, 4);
                        destinationIP = System.Runtime.InteropServices.Marshal.AllocHGlobal(4);
                        System.Runtime.InteropServices.Marshal.Copy(dstIp, 0, destinationIP, 4);

                        // Multicast phase: response flag 1, and the target response address is
                        // this host's own address on port 65380.
                        DLLSetResponseRequestPacket(1);
                        DLLSetTargetResponseAddress(sourceIP, 4, 65380);
                        DLLSetSourceAddress(sourceIP, 4);
                        DLLSetDestinationAddress(destinationIP, 4);
                        DLLSendScanRequest(m_SRCallBack);

                        i = 0;
                        while (m_ScanLock && i < m_timeoutMs / ConfiguratorClientWrapp64.CALLBACK_START)
                        {
                            i++;
                            System.Threading.Thread.Sleep(ConfiguratorClientWrapp64.CALLBACK_START);
                        }

                        Console.WriteLine("Waited " + ((i) * ConfiguratorClientWrapp64.CALLBACK_START) + "ms for multicast.");
                        // Cleared after both phases so a later call or Close is not blocked when
                        // no CALLBACK_END arrived.
                        m_ScanLock = false;
                    }
                }
            }
            else
            {
                return ConfiguratorClientWrapp64.SCANNING_NOT_FINISHED;
            }

            return ConfiguratorClientWrapp64.CONFIGURATION_SETUP_SUCCESSFUL;
        }

        private Byte[] ConvertIP(String IP)
        {
            try
            {
                var retval = new Byte[4];
                var ipArray = IP.Split('.');
                for (var i = 0; i < 4; i++)
                {
                    retval[i] = System.Convert.ToByte(ipArray[i]);
                }
                return retval;
            }
            catch (Exception)
            {
                return new Byte[4];
            }
        }

        /// <summary>
        /// The first call marks the client closed, waits up to 210 × 10 ms = 2.1 s for a running
        /// scan, and then returns the DeinitializeLib result. Later calls return 0 without touching
        /// the library.
        /// </summary>
        public int Close()
        {
            if (m_Closed == false)
            {

                m_Closed = true;
            }
            else
            {
                return ConfiguratorClientWrapp64.CONFIGURATION_SETUP_SUCCESSFUL;
            }

            int count = 210;


            while (m_ScanLock && count > 0)
            {
                count--;
                System.Threading.Thread.Sleep(ConfiguratorClientWrapp64.CALLBACK_START);
            }

            return DLLDeinitializeLib();
        }

        /// <summary>
        /// Reports m_ScanLock, which is true during SendScanRequest phases and between native start
        /// and end callbacks.
        /// </summary>
        public bool ISScanning()
        {
            return m_ScanLock;
        }

        /// <summary>
        /// Invoked by native code through m_SRCallBack. CALLBACK_START and CALLBACK_END toggle the
        /// lock that SendScanRequest polls. A new-target report with a null pointer is skipped;
        /// otherwise the native struct is copied into a managed MainConfigurationType, wrapped in a
        /// TargetConfiguration and passed to subscribers, if any.
        /// </summary>
        private void ScanRequestCallback(IntPtr target, int code, int status)
        {
            var msgCode = code;
            switch (msgCode)
            {
                case ConfiguratorClientWrapp64.CALLBACK_START:
                    m_ScanLock = true;
                    break;
                case ConfiguratorClientWrapp64.CALLBACK_END:
                    m_ScanLock = false;
                    break;
                case ConfiguratorClientWrapp64.CALLBACK_NEW_TARGET_FOUND:
                    if (target != System.IntPtr.Zero)
                    {
                        // PtrToStructure copies the native memory into a new managed value, so the
                        // event data does not depend on the native pointer afterwards.
                        var cfg = (ConfiguratorClientWrapper.MainConfigurationType)System.Runtime.InteropServices.Marshal.PtrToStructure(target, typeof(ConfiguratorClientWrapper.MainConfigurationType));
                        if (ScanRequestEvent != null)
                        {
                            ScanRequestEvent(new TargetConfiguration(cfg));
                        }
                    }
                    break;
            }
        }
    }
}
