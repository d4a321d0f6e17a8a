using System;
using System.IO.Ports;
using System.Collections.Generic;

using CommInterfaces;

namespace CommUtils
{
    /// <summary>
    /// Delegate for protocol detection event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="protocol"></param>
    public delegate void ProtocolDetectedEventHandler(IDataLinkLayer sender, Protocol protocol);

    /// <summary>
    /// Enumeration detected protocol types.
    /// </summary>
    public enum Protocol
    {
        /// <summary>
        /// When the type could not be determined
        /// </summary>
        Unknown,

        /// <summary>
        /// When m-boot was detected
        /// </summary>
        Mboot,

        /// <summary>
        /// When HMI was detected.
        /// </summary>
        HMI
    }

    /// <summary>
    /// Helper class that detects what kind of protocol that
    /// is received over a serial cable.
    /// </summary>
    public class ProtocolDetector
    {
        /// <summary>
        /// Simple wrapper class for protocol specific bytes
        /// </summary>
        private enum ProtocolSpecificCharacters
        {
            /// <summary>
            /// These are ASCII control codes. Detection only uses DLE, SYN and STX.
            /// </summary>
            ACK = 6,
            NAK = 21,
            DLE = 16,
            SYN = 22,
            DC1 = 17,
            DC2 = 18,
            STX = 2
        }

        /// <summary>
        /// Keeps bytes between events so that a DLE at the end of one chunk can pair with the first
        /// byte of the next chunk.
        /// </summary>
        private List<byte> _receiveBuffer = new List<byte>();

        private IDataLinkLayer _datalink;

        /// <summary>
        /// Never reset, so m-boot frames are counted over the detector's whole lifetime.
        /// </summary>
        private int _mbootFramesReceived = 0;

        /// <summary>
        /// Keep this event thread static,
        /// e.g. use Invoke and InvokeRequired
        /// in subscribing event.
        /// </summary>
        public event ProtocolDetectedEventHandler ProtocolDetectedEvent;

        /// <summary>
        /// Gets what protocol that was detected
        /// </summary>
        public Protocol DetectedProtocol { get; private set; }

        /// <summary>
        /// Class constructor. Pass in the datalink of the connected
        /// device to determine what protocol is used in its serial
        /// communication.
        /// </summary>
        /// <param name="datalink"></param>
        public ProtocolDetector(IDataLinkLayer datalink)
        {
            _datalink = datalink;
            // The handler is subscribed before the port opens, so data arriving right after
            // opening is not missed.
            _datalink.DataReceivedEvent += new System.EventHandler(datalink_DataReceivedEvent);
            _datalink.OpenPort();
        }

        /// <summary>
        /// Called when data has been received over the serial port.
        /// Then this class will manipulate the internal state to determine
        /// if a protocol type can be detected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void datalink_DataReceivedEvent(object sender, System.EventArgs e)
        {
            byte[] buff = _datalink.GetReceivedMessage();

            // Add received bytes to the fifo
            foreach (byte b in buff)
                _receiveBuffer.Add(b); 

            CheckBufferForFrames();
        }

        /// <summary>
        /// Method to check the internal buffer if any frames have been received.
        /// </summary>
        private void CheckBufferForFrames()
        {
            // While there are data
            while (_receiveBuffer.Count != 0)
            {
                // Find DLE
                if (_receiveBuffer[0] != (byte)ProtocolSpecificCharacters.DLE)
                {
                    // Remove takes the first match of this value, which is index 0 itself.
                    _receiveBuffer.Remove(_receiveBuffer[0]); // Remove garbage

                    if (_receiveBuffer.Count == 0)
                        return; // No more data

                    continue;
                }
                
                // At least one byte after the DLE should be received for a frame to be valid
               if (_receiveBuffer.Count < 2)
                    return;

                // If a SYN byte follows the DLE, a m-boot frame is detected
                if (_receiveBuffer[1] == (byte)ProtocolSpecificCharacters.SYN)
                {
                    // The check is "> 3", so detection fires on the fourth DLE SYN pair, not the
                    // third.
                    _mbootFramesReceived++;
                    
                    // Add a limit that three m-boot identifiers must be received
                    // before indicating that m-boot is used.
                    // Otherwise noice on the serial line might result in false
                    // identifications
                    if (_mbootFramesReceived > 3)
                        IndicateProtocolDetection(Protocol.Mboot);
                }

                // If a STX byte is received instead of the m-boot specific SYN defenition, 
                // the HMI is connected and HMI protocol is used.
                else if (_receiveBuffer[1] == (byte)ProtocolSpecificCharacters.STX)
                {   
                    IndicateProtocolDetection(Protocol.HMI);
                }

                // Everything after the examined pair is dropped as well, so at most one pair is
                // evaluated for each received chunk. A DLE followed by any other byte is discarded
                // without counting.
                _receiveBuffer.Clear();
            }
        }

        /// <summary>
        /// Method to raise the protocol detection event for when it has been determined.
        /// </summary>
        /// <param name="protocol"></param>
        private void IndicateProtocolDetection(Protocol protocol)
        {
            DetectedProtocol = protocol;

            // A new delegate instance still unsubscribes the handler, because removal matches on
            // target and method. Input stops before the port closes and before subscribers run.
            _datalink.DataReceivedEvent -= new System.EventHandler(datalink_DataReceivedEvent);
            _datalink.ClosePort();

            // Subscribers receive a datalink whose port is already closed.
            if (ProtocolDetectedEvent != null)
                ProtocolDetectedEvent(_datalink, protocol);
        }

        /// <summary>
        /// Call this method to close the datalink once the protocol has been detected.
        /// </summary>
        public void Close()
        {
            if (_datalink != null)
                _datalink.ClosePort();
        }
    }
}
