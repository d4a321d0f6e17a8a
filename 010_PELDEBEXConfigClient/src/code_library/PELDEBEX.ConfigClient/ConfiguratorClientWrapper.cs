namespace ConfigClient
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Configurator client on the 32-bit library genuaw.dll (ConfiguratorClientWrapp64 is its 64-bit twin)
    /// </summary>
    public class ConfiguratorClientWrapper : IConfiguratorClient
    {
        /// <summary>
        /// Brand ID of a message filter
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct BrandIDType
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ConfiguratorClientWrapp64.DEFSIZE)]
            public char[] BrandID;
        }

        /// <summary>
        /// Configuration of a target found by a scan
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MainConfigurationType
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] IP;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] MAC;
        }

        private delegate void ScanRequestCallbackType(IntPtr target, int code, int status);
        public event ScanRequestEventHandler ScanRequestEvent;

        private ScanRequestCallbackType m_SRCallBack;
        private ushort m_timeoutMs = 2500;
        private bool m_ScanLock = false;
        private bool m_Closed = false;

        [DllImport("genuaw.dll", EntryPoint = "InitializeLib")]
        private static extern int DLLInitializeLib();

        [DllImport("genuaw.dll", EntryPoint = "DeinitializeLib")]
        private static extern int DLLDeinitializeLib();

        [DllImport("genuaw.dll", EntryPoint = "SendScanRequest")]
        private static extern int DLLSendScanRequest(ScanRequestCallbackType callback);

        [DllImport("genuaw.dll", EntryPoint = "RemoveAllConfigurations")]
        private static extern void DLLRemoveAllConfigurations();

        [DllImport("genuaw.dll", EntryPoint = "SetMessageFilter")]
        private static extern int DLLSetMessageFilter(BrandIDType[] IDs, int count);

        [DllImport("genuaw.dll", EntryPoint = "SetResponseRequestPacket")]
        private static extern void DLLSetResponseRequestPacket(byte response);

        [DllImport("genuaw.dll", EntryPoint = "SetSourceAddress")]
        private static extern int DLLSetSourceAddress(byte[] sourceAddress, byte size);

        [DllImport("genuaw.dll", EntryPoint = "SetDestinationAddress")]
        private static extern int DLLSetDestinationAddress(byte[] destinationAddress, byte size);

        [DllImport("genuaw.dll", EntryPoint = "SetTargetResponseAddress")]
        private static extern int DLLSetTargetResponseAddress(byte[] address, Int32 size, Int32 port);

        public ConfiguratorClientWrapper()
        {
            if (DLLInitializeLib() != ConfiguratorClientWrapp64.CONFIGURATION_SETUP_SUCCESSFUL)
            {
                throw new Exception("Failed to initialize configuration client.");
            }

            m_SRCallBack = new ScanRequestCallbackType(ScanRequestCallback);
        }

        ~ConfiguratorClientWrapper()
        {
            Close();
        }

        public int SetMessageFilters(IList<string> IDs)
        {
            if (IDs == null)
            {
                return -1;
            }

            var filters = new BrandIDType[IDs.Count];
            for (var i = 0; i < IDs.Count; i++)
            {
                filters[i].BrandID = new char[ConfiguratorClientWrapp64.DEFSIZE];
                IDs[i].CopyTo(0, filters[i].BrandID, 0, Math.Min(IDs[i].Length, ConfiguratorClientWrapp64.DEFSIZE));
            }

            return DLLSetMessageFilter(filters, filters.Length);
        }

        public void RemoveAllConfigurations()
        {
            DLLRemoveAllConfigurations();
        }

        /// <summary>
        /// Scans from each IPv4 address of this machine, by broadcast and then by multicast
        /// </summary>
        public int SendScanRequest()
        {
            if (m_ScanLock)
            {
                return ConfiguratorClientWrapp64.SCANNING_NOT_FINISHED;
            }

            foreach (var hostAddress in Dns.GetHostEntry(Environment.MachineName).AddressList)
            {
                if (hostAddress.AddressFamily == AddressFamily.InterNetwork)
                {
                    byte[] sourceIP = hostAddress.GetAddressBytes();
                    DLLSetResponseRequestPacket(0);
                    DLLSetSourceAddress(sourceIP, 4);
                    DLLSetDestinationAddress(IPAddress.Broadcast.GetAddressBytes(), 4);
                    Scan();

                    DLLSetResponseRequestPacket(1);
                    DLLSetTargetResponseAddress(sourceIP, 4, 65380);
                    DLLSetSourceAddress(sourceIP, 4);
                    DLLSetDestinationAddress(IPAddress.Parse("239.6.53.80").GetAddressBytes(), 4);
                    Scan();
                }
            }

            return ConfiguratorClientWrapp64.CONFIGURATION_SETUP_SUCCESSFUL;
        }

        private void Scan()
        {
            m_ScanLock = true;
            DLLSendScanRequest(m_SRCallBack);
            for (var i = 0; m_ScanLock && i < m_timeoutMs / ConfiguratorClientWrapp64.CALLBACK_START; i++)
            {
                System.Threading.Thread.Sleep(ConfiguratorClientWrapp64.CALLBACK_START);
            }
            m_ScanLock = false;
        }

        public int Close()
        {
            if (m_Closed)
            {
                return ConfiguratorClientWrapp64.CONFIGURATION_SETUP_SUCCESSFUL;
            }

            m_Closed = true;
            for (int count = 210; m_ScanLock && count > 0; count--)
            {
                System.Threading.Thread.Sleep(ConfiguratorClientWrapp64.CALLBACK_START);
            }

            return DLLDeinitializeLib();
        }

        public bool ISScanning()
        {
            return m_ScanLock;
        }

        private void ScanRequestCallback(IntPtr target, int code, int status)
        {
            switch (code)
            {
                case ConfiguratorClientWrapp64.CALLBACK_START:
                    m_ScanLock = true;
                    break;
                case ConfiguratorClientWrapp64.CALLBACK_END:
                    m_ScanLock = false;
                    break;
                case ConfiguratorClientWrapp64.CALLBACK_NEW_TARGET_FOUND:
                    if (target != IntPtr.Zero && ScanRequestEvent != null)
                    {
                        ScanRequestEvent(new TargetConfiguration(Marshal.PtrToStructure<MainConfigurationType>(target)));
                    }
                    break;
            }
        }
    }
}
