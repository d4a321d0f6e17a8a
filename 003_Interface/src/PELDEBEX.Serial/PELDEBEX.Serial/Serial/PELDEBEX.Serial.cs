/*
 * Wraps a serial port handle behind IDataLinkLayer so callers can open, close, reconfigure and
 * write to a port without touching it directly. The constructor only stores the settings and
 * builds an unopened handle, so OpenPort must be called before any traffic flows. Incoming bytes
 * are read inside the port's data callback, stored as the latest message and announced through
 * DataReceivedEvent, after which subscribers fetch them with GetReceivedMessage. Exceptions caught
 * in EditSettings, Transmit and both port callbacks are not thrown to the caller but reported as
 * text through ErrorInfoEvent.
 */
using System;
using System.IO.Ports;
using App;
using CommInterfaces;

namespace Serial
{
    [Serializable]
    public class SerialComm : IDataLinkLayer
    {
        #region Member Variables
        /// <summary>
        /// Set to null by ClosePort and rebuilt by SetPort, so between a close and the next SetPort
        /// there is no handle at all.
        /// </summary>
        SerialPortHandle m_sp;          // Associated communication port
        SerialPortSettings m_spSettings;      // Saved settings for the Port
        /// <summary>
        /// Holds only the bytes from the most recent read; each data callback replaces the array
        /// rather than appending, so a batch not fetched before the next callback is lost.
        /// </summary>
        byte[] m_iReceivedMessage;
        /// <summary>
        /// A dedicated lock object, separate from the lock Transmit takes on m_sp, so reading and
        /// writing do not block each other.
        /// </summary>
        readonly object m_rxLock = new object();   // Serializes data-received callbacks
        #endregion

        //-----------------------------------------------------------------
        // Externals
        public event EventHandler DataReceivedEvent;
        public event EventHandler ErrorReceivedEvent;
        /// <summary>
        /// Carries the text of exceptions caught inside this class, which would otherwise be
        /// swallowed silently.
        /// </summary>
        public event ErrorEventDelegate ErrorInfoEvent;
		//-----------------------------------------------------------------
		

        public SerialComm(SerialPortSettings spSettings)
        {
            // The settings must be stored before SetPort runs, because SetPort copies every port
            // parameter from m_spSettings.
            m_spSettings = spSettings;
            SetPort();                  // Configure port
        }

        #region Device interface
        //-----------------------------------------------------------------
        // Set/Reset port
        private void SetPort()
        {
            // Create port
            m_sp = new SerialPortHandle();

            // Add handlers
            m_sp.DataReceived += new SerialDataReceivedEventHandler(SpDataReceived);
            // Handlers are attached to each newly created handle; ClosePort detaches them again
            // before the handle is disposed.
            m_sp.ErrorReceived += new SerialErrorReceivedEventHandler(SpErrorReceived);
            //-----------------------------------------------------------------
            
            // Configure port
            m_sp.PortName = m_spSettings.PortName;      
            // Each value is copied one to one from the saved settings; nothing is validated here,
            // so bad values only surface when the port is opened or used.
            m_sp.BaudRate = m_spSettings.BaudRate;      
            m_sp.Parity = m_spSettings.Parity;          
            m_sp.DataBits = m_spSettings.DataBits;      
            m_sp.StopBits = m_spSettings.StopBits;      
            m_sp.ReadTimeout = m_spSettings.ReadTimeout;  
            m_sp.WriteTimeout = m_spSettings.WriteTimeout;        
        }

        //-----------------------------------------------------------------
        // Generate error
		void ExceptionEvent(string sMessage)
        {
			// With no subscriber the message is dropped, so these errors vanish unless someone
			// listens.
			if (ErrorInfoEvent != null)
				ErrorInfoEvent(this, "" + sMessage);
        }

        //-----------------------------------------------------------------
        // Start
        public void OpenPort()
        {
            // Reset port parameters
            ClosePort();
            // ClosePort has just disposed the old handle and set m_sp to null, so a fresh handle
            // with the current settings is needed before Open; any exception from Open reaches the
            // caller.
            SetPort();
            m_sp.Open();
        }
        //-----------------------------------------------------------------
        // Stop
        public void ClosePort()
        {
            try
            {
                if (m_sp != null)
                {
                    // The using statement captures the handle reference once, so the handle is
                    // still disposed even though m_sp is set to null inside the block.
                    using (m_sp)
                    {
                        // Remove handlers
                        m_sp.DataReceived -= new SerialDataReceivedEventHandler(SpDataReceived);
                        m_sp.ErrorReceived -= new SerialErrorReceivedEventHandler(SpErrorReceived);
                        //-----------------------------------------------------------------
                        // Close port
                        m_sp.Close();
                        // Null it;
                        m_sp = null;
                    }
                }
            }
            catch (Exception ex)        // Should NEVER occur!
            {
                // Any failure is rethrown as a plain Exception whose text is this prefix followed
                // by the original message.
                string error = "Stop Port Exception : " + ex.Message;
                throw new Exception(error);
            }
        }
        //-----------------------------------------------------------------
        // Get current settings
        public object GetSettings()
        {
            return m_spSettings;
        }
        //-----------------------------------------------------------------
        // Re-apply the port settings
        public void EditSettings(object newSettings)
        {
            bool bWasOpen = false;
            // The cast sits outside the try block, so passing anything other than
            // SerialPortSettings throws to the caller, and the new settings are stored even if
            // reopening fails later.
            m_spSettings = (SerialPortSettings)newSettings;
            try
            {
                if (m_sp != null)
                {
                    // Only an open port is drained and closed; a handle that exists but is closed
                    // is simply rebuilt and left closed.
                    if (m_sp.IsOpen)
                    {
                        bWasOpen = true;

                        // Stop port
                        m_sp.DiscardOutBuffer();
                        m_sp.DiscardInBuffer();
                        // Close port
                        ClosePort();
                    }

                    // Set new port values
                    SetPort();

                    // If m_sp was null on entry, nothing is rebuilt and the stored settings take
                    // effect on the next OpenPort.
                    if (bWasOpen)
                    {
                        // Restart Port
                        m_sp.Open();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionEvent("setSettings exception : " + ex.Message);
            }
        }
        //-----------------------------------------------------------------
        // Get last data received. Available to be called once data is received
        public byte[] GetReceivedMessage()
        {
            // Returns null until the first non-empty read; the array is the stored one, not a
            // copy.
            return m_iReceivedMessage;
        }
        //-----------------------------------------------------------------
        // Get Device Type
        public Type GetCommType()
        {
            return typeof(SerialComm);
        }
        //-----------------------------------------------------------------
        // Reads all available data as a string
        public string ReadExisting()
        {
            return m_sp.ReadExisting();
        }
        //-----------------------------------------------------------------
        // Writes data to serial port
        public void Transmit(IMediaMessage data)
        {
            try
            {
                if (m_sp != null)
                {
                    // Locking on the handle keeps two concurrent Transmit calls from interleaving
                    // their bytes.
                    lock (m_sp)
                    {
                        // Transfer in chunks of 256 in that specific case
                        if ((data.DataField.Length > 256) & (m_spSettings.BaudRate == 115200))
                        {
                            // Chunking applies only when the payload exceeds 256 bytes and the
                            // baud rate is exactly 115200; for example, 600 bytes are written as
                            // 256, 256 and then 88 bytes, with iOffset ending at 600.
                            int iOffset = 0;
                            int iSize;

                            do
                            {
                                iSize = 256;
                                if (data.DataField.Length - iOffset < iSize)
                                {
                                    iSize = data.DataField.Length - iOffset;
                                }
                                m_sp.Write( data.DataField, iOffset, iSize);
                                iOffset += iSize;
                            } while (iOffset < data.DataField.Length);
                        }
                        else // Normal mode
                        {
                            // At every other baud rate, and for payloads of 256 bytes or fewer,
                            // the whole array goes out in one write.
                            m_sp.Write( data.DataField, 0, data.DataField.Length);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A null message or DataField, a timeout or a closed port all end up here and are
                // only reported, not thrown.
                ExceptionEvent("Write Data Exception : " + ex.Message);
            }
        }
        #endregion

        #region Event Handling
        //-----------------------------------------------------------------
        //  Event fired when serial comm causes error 
		void SpErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            try
            {
                switch (e.EventType)
                {
                    case SerialError.Frame:
                        break;

                    case SerialError.Overrun:
                        break;

                    case SerialError.RXOver:
                        break;

                    case SerialError.RXParity:
                        break;

                    default:
						// Frame, Overrun, RXOver and RXParity take no action of their own; among
						// the listed error types, only TXFull triggers a discard, here of the
						// output buffer.
						if (e.EventType == SerialError.TXFull)
						{
							m_sp.DiscardOutBuffer();
						}
                        break;
                }
                // Every error type, handled or not, is forwarded with the original event
                // arguments.
                if (ErrorReceivedEvent != null)
                {
                    ErrorReceivedEvent(this, e);
                }
            }
            catch (Exception ex)
            {
                ExceptionEvent("SpErrorReceived exception : " + ex.Message);
            }
        }
        //-----------------------
        //       Event fired when serial comm event occurs
        //       We have the data
        //-----------------------
        void SpDataReceived(object sender, SerialDataReceivedEventArgs e)
        {

            try
            {
                // Serializes callbacks so that two reads cannot interleave or overwrite
                // m_iReceivedMessage halfway through.
                lock (m_rxLock)
                {
                    int iReceivedBytes = m_sp.BytesToRead;
                    // A callback that finds no bytes waiting returns without raising any event.
                    if (iReceivedBytes != 0)
                    {
                        byte[] received = new byte[iReceivedBytes];

                        int iReadSize = m_sp.Read(received, 0, iReceivedBytes);
                        m_iReceivedMessage = received;

                        SerialData serialDataType = e.EventType;
                        switch (serialDataType)
                        {
                            case SerialData.Chars:
                                break;
                            case SerialData.Eof:
                                break;
                            default:
                                break;
                        }
                        if (DataReceivedEvent != null)			// RAISE EVENT when Port receives Data
                        {
                            // Subscribers run while m_rxLock is still held, so the next data
                            // callback waits until their handlers return.
                            DataReceivedEvent(this, e);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionEvent("SpDataReceived Exception : " + ex.Message);
            }
        }
        #endregion
    }
}
