using System;

namespace CommInterfaces
{
    /// <summary>
    /// Handler for the error information of a data link
    /// </summary>
    public delegate void ErrorEventDelegate(object sender, string errorInfo);

    /// <summary>
    /// Result codes of the protocol layer send methods
    /// </summary>
    public enum SendReceiveResults
    {
        WrongMessageLength = -8,
        NoConnection = -7,
        Failed = -2,
        Transmitting = 2,
        Timeout = 1,
        Success = 2
    }

    /// <summary>
    /// Raw data unit of a data link
    /// </summary>
    public interface IMediaMessage
    {
        byte[] DataField { get; set; }
    }

    /// <summary>
    /// Message of a protocol layer
    /// </summary>
    public interface IProtocolMessage
    {
        byte[] DataField { get; set; }
    }

    /// <summary>
    /// Physical communication link (serial, TCP/IP)
    /// </summary>
    public interface IDataLinkLayer
    {
        event EventHandler DataReceivedEvent;
        event EventHandler ErrorReceivedEvent;
        event ErrorEventDelegate ErrorInfoEvent;
        void OpenPort();
        void ClosePort();
        void Transmit(IMediaMessage message);
        byte[] GetReceivedMessage();
        object GetSettings();
        void EditSettings(object settings);
        Type GetCommType();
    }

    /// <summary>
    /// Protocol layer on top of a data link
    /// </summary>
    public interface IProtocolLayer
    {
    }

    /// <summary>
    /// Request/response access to a device
    /// </summary>
    public interface ICommunication
    {
        int SendReceive(int MsgObject, IProtocolMessage outMessage, IProtocolMessage inMessage, int waittimeInMs);
        int SendWriteWithResponse(int MsgObject, IProtocolMessage outMessage, IProtocolMessage inMessage, int waittimeInMs);
        int SendWrite(int MsgObject, IProtocolMessage outMessage);
    }

    /// <summary>
    /// Data unit passed to and from the data link
    /// </summary>
    public class DataLinkMessage : IMediaMessage
    {
        public byte[] DataField { get; set; }
    }
}

namespace CommInterfaces.BufferInterfaces
{
    /// <summary>
    /// Message queue of a double buffer
    /// </summary>
    public class MessageBuffer : CommUtils.Buffer.TBuffer<object>
    {
    }
}
