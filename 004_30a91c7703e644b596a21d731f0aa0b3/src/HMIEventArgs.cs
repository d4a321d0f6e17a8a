using System;

namespace HMI
{
    /// <summary>
    /// Direction of an HMI frame
    /// </summary>
    public enum FrameDirection
    {
        ReceivedFrame = 1,
        TransmittedFrame
    }

    /// <summary>
    /// Received or sent HMI frame
    /// </summary>
    public class HMIEventArgs : EventArgs
    {
        public byte[] MessageFrame { get; set; }
        public int FrameType { get; set; }
        public int MessageType { get; set; }
    }
}
