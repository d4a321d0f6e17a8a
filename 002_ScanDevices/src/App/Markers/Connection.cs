using System;
using VFC.ConfigClient.Communication;
using VFC.Serial;
using VFC.TcpIp;
using VFC.EMI.Protocols;
using VFC.EMI.Communication;
using VFC.ConfigClient;
using VFC.CommUtils;
using VFC.CommInterfaces;
using VFC.HMI;

namespace App.Markers
{
    public class DeviceConnection
    {
        public enum ConnectionType
        {
            Unknown,
            Serial,
            Ethernet
        }

        bool m_CommonConnectionCreated = false;
        bool m_InBootMode = false;
        HmiLink m_HMIConnection = null;
        ProtocolScanner m_ProtocolDetector = null;
        ConnectionType m_Type = ConnectionType.Unknown;

        //Port for serial connection
        string m_port = null;

        //Port for ethernet connection
        ushort m_ethernetPort = 0;

        // Device for ethernet connection
        string m_device = null;

        bool m_Opened = false;
        DataLinkChannel m_DataLink = null;

        private DateTime m_lastPingTime = KernelHelper.getTimeLocal();

        public DeviceConnection()
        {
            this.Type = ConnectionType.Serial;
        }

        public bool InBootMode
        {
            get { return m_InBootMode; }
            set { m_InBootMode = value; }
        }

        public HmiLink HMIConnection
        {
            get { return m_HMIConnection; }
            set { m_HMIConnection = value; }
        }

        public ProtocolScanner ProtocolDetector
        {
            get { return m_ProtocolDetector; }
            set { m_ProtocolDetector = value; }
        }

        public DataLinkChannel DataLink
        {
            get { return m_DataLink; }
            set { m_DataLink = value; }
        }

        public bool Opened
        {
            get { return m_Opened; }
            set { m_Opened = value; }
        }

        public string Port
        {
            get { return m_port; }
            set { m_port = value; }
        }

        public ushort EthernetPort
        {
            get { return m_ethernetPort; }
            set { m_ethernetPort = value; }
        }

        public string Device
        {
            get { return m_device; }
            set { m_device = value; }
        }

        public ConnectionType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public void UpdateStatus()
        {
            m_CommonConnectionCreated = (Constants.True == HmiAdapter.isCommonConnection(m_HMIConnection)); // PRQA S 3397, 4202
            m_lastPingTime = KernelHelper.getTimeLocal();
        }

        public double ElapsedSeconds
        {
            get
            {
                DateTime now = KernelHelper.getTimeLocal();
                TimeSpan TimeDifference = now.ToUniversalTime() - m_lastPingTime.ToUniversalTime();
                return TimeDifference.TotalSeconds;
            }
        }

        public bool IsReady
        {
            get { return m_CommonConnectionCreated; }
        }
    }
}
