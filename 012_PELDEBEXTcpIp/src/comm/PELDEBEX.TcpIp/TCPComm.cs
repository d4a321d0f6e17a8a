using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Threading;

using CommInterfaces;

namespace TcpIp
{
    /// <summary>
    /// Creates a Tcp client
    /// </summary>
    /// <example>
    /// <code>
    ///     TCPCommSettings tcpCommSettings = new TCPCommSettings("127.0.0.1", 4040, 30, 3);
    ///     IDataLinkLayer tcpInterface = new TCPComm(tcpCommSettings);
    ///     tcpInterface.OpenPort();
    /// </code>
    /// </example>
    public class TCPComm : IDataLinkLayer
    {
        // TcpClient does not support logical or physical connection.
        // During the running, it could not detect whether the network is lost.
        // When the network failed, the terminated port could only detect 
        // by sending data, which would cause the sending process blocking.
        public TCPComm(TCPCommSettings settings)
        {
            // Nothing is connected until OpenPort, and the stream and thread stay null until then.
            m_UnackedMessages = 0;
            m_Status = E_ConnStatus.E_CONN_STATUS_NOT_OPENED;
            m_Settings = settings;
            m_RecvBuffer = new List<byte>();
            m_DataReceivedEvents = new List<EventHandler>();
            m_ErrorReceivedEvent = new List<EventHandler>();
            m_ErrorInfoEvents = new List<ErrorEventDelegate>();
            m_ReveiveThread = null;
            m_TcpClient = null;
            m_Stream = null;
        }

        void IDataLinkLayer.ClosePort()
        {
            // Handler lists are replaced before the stream is closed. Old subscribers therefore
            // hear nothing about the receiver thread failing on the closed stream, and must
            // subscribe again after a new OpenPort.
            m_DataReceivedEvents = new List<EventHandler>();
            m_ErrorReceivedEvent = new List<EventHandler>();
            m_ErrorInfoEvents = new List<ErrorEventDelegate>();
            // The receiver thread ends when the stream is closed (Thread.Abort is not supported on .NET)
            if (m_Stream != null)
            {
                m_Stream.Close();
            }

            if (m_TcpClient != null)
            {
                m_TcpClient.Close();
            }
        }

        event EventHandler IDataLinkLayer.DataReceivedEvent
        {
            add
            {
                m_DataReceivedEvents.Add(value);
            }

            remove
            {
                m_DataReceivedEvents.Remove(value);
            }
        }

        void IDataLinkLayer.EditSettings(object settings)
        {
            // Settings are fixed for the lifetime of the instance.
            throw new NotSupportedException();
        }

        event ErrorEventDelegate IDataLinkLayer.ErrorInfoEvent
        {
            add
            {
                m_ErrorInfoEvents.Add(value);
            }

            remove
            {
                m_ErrorInfoEvents.Remove(value);
            }
        }

        event EventHandler IDataLinkLayer.ErrorReceivedEvent
        {
            add
            {
                m_ErrorReceivedEvent.Add(value);
            }

            remove
            {
                m_ErrorReceivedEvent.Remove(value);
            }
        }

        Type IDataLinkLayer.GetCommType()
        {
            return GetType();
        }

        public string GetDataLinkName()
        {
            // The address is reported only while the link is not yet opened or is open.
            if (m_Status == E_ConnStatus.E_CONN_STATUS_OPEN || m_Status == E_ConnStatus.E_CONN_STATUS_NOT_OPENED)
            {
                return "TCP://" + m_Settings.m_HostName + ":" + m_Settings.m_Port.ToString();
            }
            else
            {
                return "Unconnected tcp";
            }
        }

        byte[] IDataLinkLayer.GetReceivedMessage()
        {
            // ToArray returns a copy, so the caller keeps the bytes after the buffer is cleared.
            return m_RecvBuffer.ToArray();
        }

        object IDataLinkLayer.GetSettings()
        {
            return m_Settings;
        }

        void IDataLinkLayer.OpenPort()
        {
            // The host must answer a ping within 1000 ms. If it doesn't, this throws before any
            // socket is created, without raising error events or changing the status.
            Ping pingSender = new Ping();
            PingReply pingReply = pingSender.Send(m_Settings.m_HostName, 1000);
            if (pingReply.Status != IPStatus.Success)
            {
                throw new ApplicationException("Failed to connect to " + m_Settings.m_HostName + ".");
            }

            try
            {
                m_TcpClient = new TcpClient(m_Settings.m_HostName, m_Settings.m_Port);
                m_Stream = m_TcpClient.GetStream();
                m_ReveiveThread = new Thread(receiverThread);
                m_ReveiveThread.Name = "TCP://" + m_Settings.m_HostName + ":" + m_Settings.m_Port.ToString();
                // The instance is passed so the thread reads the stream, client, buffer and
                // handlers through it.
                m_ReveiveThread.Start(this);
            }
            catch (Exception ex)
            {
                if (m_TcpClient != null)
                {
                    if (m_Stream != null)
                    {
                        m_Stream.Close();
                    }

                    m_TcpClient.Close();
                }

                foreach (ErrorEventDelegate errorEvent in m_ErrorInfoEvents)
                {
                    errorEvent(this, GetDataLinkName() + " error: " + ex.Message);
                }

                m_Status = E_ConnStatus.E_CONN_STATUS_INVALID;
                throw ex;
            }

            m_Status = E_ConnStatus.E_CONN_STATUS_OPEN;
        }

        void IDataLinkLayer.Transmit(IMediaMessage message)
        {
            try
            {
                byte[] messageBuffer = message.DataField;

                // Once m_MaxUnAckedMessages async writes are outstanding, the message is written
                // synchronously and the caller blocks. For example, with a limit of 3, the fourth
                // call waits while three are still pending. This path leaves the counter
                // unchanged.
                if (m_UnackedMessages >= m_Settings.m_MaxUnAckedMessages)
                {
                    m_Stream.Write(messageBuffer, 0, messageBuffer.Length);
                }
                else
                {
                    m_UnackedMessages++;
                    m_Stream.BeginWrite(messageBuffer, 0, messageBuffer.Length, messageTransmitted, null);
                }
            }
            catch (Exception ex)
            {
                LogErrorInfo("Transmitting failed. " + ex.Message);
            }
        }

        private int m_UnackedMessages;
        private E_ConnStatus m_Status;
        private TCPCommSettings m_Settings;
        private TcpClient m_TcpClient;
        private NetworkStream m_Stream;
        private List<byte> m_RecvBuffer;
        private Thread m_ReveiveThread;
        private List<EventHandler> m_DataReceivedEvents;
        private List<EventHandler> m_ErrorReceivedEvent;
        private List<ErrorEventDelegate> m_ErrorInfoEvents;

        private void LogErrorInfo(string info)
        {
            foreach (ErrorEventDelegate errorEvent in m_ErrorInfoEvents)
            {
                errorEvent(this, GetDataLinkName() + " error: " + info);
            }
        }

        private void messageTransmitted(IAsyncResult ar)
        {
            // This runs on a completion thread and frees one slot for further async writes.
            m_UnackedMessages--;
        }

        private void receiverThread(object instance)
        {
            try
            {
                // When the client receives response message from server, it will notify other threads
                // Currently, one message flushes one data stream
                TCPComm comm = (TCPComm)instance;
                int val;

                List<byte> recvBuffer = comm.m_RecvBuffer;

                // Does not know why disable the nodelay, the overall communication will be very slow.
                comm.m_TcpClient.NoDelay = true;

                // If network lost, the reading could not return.
                val = comm.m_Stream.ReadByte();
                // ReadByte returns -1 when the peer ends the stream. Closing the stream in
                // ClosePort ends this loop through the catch below.
                while (val >= 0)
                {
                    recvBuffer.Add((byte)val);

                    // i starts at 1 because the byte read above counts toward m_MaxDataLen. Only
                    // bytes already buffered are taken, so one event carries at most m_MaxDataLen
                    // bytes. For example, with 30 and 50 bytes waiting, handlers see 30 bytes and
                    // then 20.
                    for (int i = 1, count = comm.m_Settings.m_MaxDataLen; i < count && comm.m_Stream.DataAvailable; ++i)
                    {
                        recvBuffer.Add((byte)comm.m_Stream.ReadByte());
                    }

                    // Handlers run on the receiver thread with null event args. They must call
                    // GetReceivedMessage before returning, because the buffer is cleared right
                    // after.
                    foreach (EventHandler dataReceivedEvent in comm.m_DataReceivedEvents)
                    {
                        dataReceivedEvent(comm, null);
                    }

                    recvBuffer.Clear();
                    val = comm.m_Stream.ReadByte();
                }
            }
            catch (Exception ex)
            {
                LogErrorInfo(ex.Message);
            }
        }
    }

    /// <summary>
    /// Initial settings of a Tcp client
    /// </summary>
    public class TCPCommSettings
    {
        /// <summary>
        /// Connects a Tcp client to a remote host using a specified port.
        /// </summary>
        /// <param name="hostName">The DNS name of the remote host to which you intend to connect to.</param>
        /// <param name="port">The port number of the remote host to which you intend to connect to.</param>
        /// <param name="maxDataLen">The maximum length of data unit.</param>
        /// <param name="maxUnAckedMessages">The maximum outstanding message.</param>
        public TCPCommSettings(string hostName, int port, int maxDataLen, int maxUnAckedMessages)
        {
            m_HostName = hostName;
            m_Port = port;
            m_MaxDataLen = maxDataLen;
            m_MaxUnAckedMessages = maxUnAckedMessages;
        }

        internal string m_HostName;
        internal int m_Port;
        internal int m_MaxDataLen;
        internal int m_MaxUnAckedMessages;
    }

    internal enum E_ConnStatus
    {
        E_CONN_STATUS_INVALID,
        E_CONN_STATUS_NOT_OPENED,
        E_CONN_STATUS_OPEN,
        E_CONN_STATUS_CLOSED
    }
}
