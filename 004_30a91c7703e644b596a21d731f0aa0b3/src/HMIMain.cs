using System;

using System.Collections;

using System.Collections.Generic;



using System.Threading;

using System.Data;

using CommInterfaces;

using CommUtils;



namespace HMI

{
  /// <summary>

  /// Auto Baud and Communication main class for HMI

  /// </summary>

  /// <remarks>Third version of HMI protocol

  ///          <para>Within the class are following threads:</para>

  ///          <para>m_receiverThread receives messages from the datalink layer (non-communication)</para>

  ///          <para>m_transmitterThread sends commands out from the buffer (blocking)</para>

  ///    </remarks>

  public class HMIMain : ICommunication, IProtocolLayer

  {

    private uint m_maxBlockDataSize = 512;                             //!< Maximum data size in block message

    private uint m_maxMessageDataSize = 512;                           //!< Maximum data size in general message

    /// <summary>
    /// Counted in milliseconds by the 10 ms timer. This value also scales the null interval and the
    /// offline timeout.
    /// </summary>
    private uint m_ACKTimeout = 200;                                   //!< Transmitter waits ACK within the ACK timeout

    /// <summary>
    /// Also scales the null interval and the offline timeout in HMITimerEvent.
    /// </summary>
    private byte m_resendCount = 5;                                    //!< Transmitter resends the HMI frames if resendCount has reached

    private bool m_nullRequired = true;                                //!< Let the auto baud mechanizm use NULL messages for autobaud, true = yes, false = no

    /// <summary>
    /// Milliseconds, shared by the null wait and the ACK wait in Autobaud.
    /// </summary>
    private int m_autobaudingTimeout = 10000;                          //!< Autobaud search mechanism

    private int m_sendErrorCode = (int)SendReceiveResults.Transmitting;//!< Set to Not send, until relevant message/data is received


    /// <summary>

    /// Internal status of the mechanism

    /// </summary>

    private enum WorkingState : int

    {

      Idle = 0,             //!< Wait

      Receive,              //!< Receiver machine is active

      Transmit,             //!< Transmitter machine is active

      Autobaud              //!< Autobaudiong active

    }



    /// <summary>

    /// Diagnostic counters of the HMI protocol

    /// </summary>

    public enum DiagnosticCounter

    {

      /// <summary>
      /// These values index m_DiagnosticCounters, so adding or reordering entries requires resizing
      /// that array.
      /// </summary>
      TransmittedMessages = 0,

      ReceivedMessages,

      TransmittedFrames,

      ReceivedFrames,

      ACKsSent,

      ACKsReceived,

      NAKsSent,

      NAKsReceived,

      FramesResent,

      TwoBitCounterErrors,

      NullMReceived,

      NullNXReceived,

      ReceivedBytes,

      TransmittedBytes

    }



    /// <summary>

    /// Type of the used communication link

    /// </summary>

    private enum DataLinks : int

    {

      Unknown = 0,                                      //!< Unknown communication link

      Serial,                                           //!< Serial link AP

      TCP_IP                                            //!< TCP/IP link AP

    }



    /// <summary>

    /// Handler for the class debug information

    /// </summary>

    public delegate void HMIDebugInfoEventHandler(object sender, string debugInfo);



    /// <summary>

    /// Handler for the received and sent HMI frames

    /// </summary>

    public delegate void HMIFrameEventHandler(object sender, HMIEventArgs e);



    /// <summary>

    /// Handler for the received and sent HMI messages

    /// </summary>

    public delegate void HMIMessageEventHandler(object sender, HMIMessage e);



    /// <summary>

    /// When the UARED message has been arrived

    /// </summary>

    public event HMIFrameEventHandler FrameReceivedEvent;//!< Event when the UART message has been arrived



    /// <summary>

    /// When the HMI frame has been sent

    /// </summary>

    public event HMIFrameEventHandler FrameSentEvent;   //!< Event when the HMI frame has been sent



    /// <summary>

    /// When the HMI massage is received

    /// </summary>

    public event HMIMessageEventHandler MessageReceivedEvent; //!< Event when the HMI message is received



    /// <summary>

    /// When the HMI massage is sent

    /// </summary>

    public event HMIMessageEventHandler MessageSentEvent;//!< Event when the HMI message is sent



    /// <summary>

    /// Class debug information

    /// </summary>

    public event HMIDebugInfoEventHandler DebugInfoEvent; //!< Event when the class has a debug information to log



    private List<byte[]> m_receivedHMIFrames = new List<byte[]>();     //!< This collection contains all the HMI protocol frames until the HMI message is received



    private List<byte> m_receivedMessagesBuffer = new List<byte>();    //!< This is the data buffer for receiving all the messages



    /// <summary>
    /// The size 14 must match the number of DiagnosticCounter values, which are used as indexes
    /// into this array.
    /// </summary>
    private uint[] m_DiagnosticCounters = new uint[14];                //!< HMI Protocol diagnostic counters



    private byte m_FramesResent = 0;				                           //!< How many time the message has needed to resent





    #region Variables



    private int m_connectedDriveType = (int)PlatformType.M;            //!< default M-platform 

    private IDataLinkLayer m_CommLink;                                 //!< Communication link (serial, TCP/IP)

    private Thread m_receiverThread;                                   //!< Receiver thread

    private Thread m_transmitterThread;                                //!< Transmitter thread

    private App.ChecksumCalculator m_checksumCalc;                               //!< Checksum calculator



    private DoubleBuffer m_receiveBuffer;                              //!< Buffer for received messages

    private DoubleBuffer m_transmitBuffer;                             //!< Buffer for transmit messages

    private IMediaMessage m_receivedMessage;                           //!< Message that is arrived from the datalink layer

    private IMediaMessage m_transmitMessage;                           //!< Message that will be sent to the datalink layer

    private HMIMessage m_receivedHMIMessage;                           //!< Message parsed from the received HMI frames

    private HMIMessage m_transmitHMIMessage;                           //!< Message to be converted into the HMI frames

    private HMIMessageService m_messageService;                        //!< HMI Protocol message service class



    private bool m_messageReceived = false;                            //!< Flag which indicates that the HMI Protocol message has been arrived

    private bool m_ACKReceived = false;                                //!< Flag which indicates that the ACK has been arrived 



    private TimerCallback m_HMItimerCallback;                          //!< Callback function for HMI timer

    private Timer m_HMItimer;                                          //!< Timer for HMI messages

    private bool m_ACKon = true;                                       //!< Is ACK on

    private bool m_nullMessageSendingOn = true;                         //!< Is null message sending on

    private int m_unknownMessagesReceived = 0;                         //!< Number of unknown messages that have arrived, due to wrong datalink?

    private bool m_discardFirstData = false;                           //!< Discard the first incomming data 



    private WorkingState m_reveiverWorkingState = WorkingState.Idle;   //!< Working state of receiver thread

    private WorkingState m_transmitterWorkingState = WorkingState.Idle;//!< Working state of transmitter thread



    private bool m_allowOneACK = false;                                //!< Allow the one ACK transmit, because of ... ACK messages are forbidden, and none of messages are received

    private bool m_resendingDisabled = false;                          //!< Resending of frames is disabled



    private int m_HMIMode = 0;                                         //!< Is HMI comm ON=1 or OFF=0, whatever

    private bool m_firstMessageReceivedAfterOffline;

    private int m_usedDataLink = (int)DataLinks.Unknown;               //!< Serial link or TCP-IPlink is used?

    private int m_lastReceivedFrame = 0;                               //!< Type of the last received frame 



    private uint m_HMIFrameReceivedCounter = 0;                        //!< Time since the last received HMI frame

    /// <summary>
    /// These uint counters wrap after about 49.7 days without a reset; the autobaud counter is
    /// reset only when Autobaud starts.
    /// </summary>
    private uint m_autobaudingCounter = 0;                             //!< Autobauder timer

    private uint m_nullMessageCounter = 0;                             //!< Within the one second shall be sent at least one Null message

    private uint m_ACKCounter = 0;                                     //!< ACK timer

    private uint m_sendReceiveCounter = 0;

    private int m_twoBitReceiveCounter;					                       //!< Received message twoBitCounter

    private bool m_forceOnline=false;
    /// <summary>
    /// volatile so the thread loops see the change made by Close.
    /// </summary>
    private volatile bool m_closed = false;                            //!< Set by Close, ends the receiver and transmitter threads

    #endregion



    /// <summary>

    /// Creates the protocol layer on top of the given communication link

    /// </summary>

    /// <param name="CommunicationLink">Communication link (serial, TCP/IP)</param>

    public HMIMain(IDataLinkLayer CommunicationLink)

    {

      // The link is chosen by comparing the type name as a string, so a renamed or wrapped link
      // class falls through to the default case and is treated as an unknown link.
      string link = CommunicationLink.GetCommType().ToString();

      switch (link)

      {

        case "Serial.SerialComm":

          m_resendingDisabled = false;

          m_usedDataLink = (int)DataLinks.Serial;

          break;

        case "TcpIp.TCPComm":

          // On TCP/IP the transmitter sends each frame once and never waits for an ACK, no
          // autobauding is done, and the platform is fixed to M, which also enables the 2-bit
          // counter check.
          m_resendingDisabled = true;

          m_usedDataLink = (int)DataLinks.TCP_IP;

          m_connectedDriveType = (int)PlatformType.M;

          break;

        default:

          // With an unknown link there is no autobauding; the transmitter just waits for the first
          // received frame and then goes online.
          m_usedDataLink = 0;

          break;

      }



      m_CommLink = CommunicationLink;

      m_checksumCalc = new App.ChecksumCalculator();

      m_messageService = new HMIMessageService(m_maxBlockDataSize);





      m_receivedMessage = new DataLinkMessage();

      m_transmitMessage = new DataLinkMessage();

      m_receiveBuffer = new DoubleBuffer();

      m_transmitBuffer = new DoubleBuffer();



      // The handlers are attached before OpenPort so that data arriving right after the port opens
      // is not lost.
      m_CommLink.DataReceivedEvent += new EventHandler(DataReceived);

      m_CommLink.ErrorReceivedEvent += new EventHandler(ErrorReceived);

      m_CommLink.OpenPort();



      m_receiverThread = new Thread(ReceiverThread);

      m_receiverThread.Name = "HMIReceiver";
      // Background threads do not keep the process alive if Close is never called.
      m_receiverThread.IsBackground = true;



      m_transmitterThread = new Thread(TransmitterThread);

      m_transmitterThread.Name = "HMITransmitter";
      m_transmitterThread.IsBackground = true;



      m_receiverThread.Start();

      m_transmitterThread.Start();



      //The timer is needed to count the ACK timeouts for transmit messages

      m_HMItimerCallback = new TimerCallback(HMITimerEvent);

      m_HMItimer = new Timer(m_HMItimerCallback);

      // The first tick comes at once and then every 10 ms; every counter adds 10 per tick, so they
      // count milliseconds at a 10 ms resolution.
      m_HMItimer.Change(0,10);

    }



    /// <summary>

    /// Closes the AP port and prepares to AP shutdown

    /// </summary>

    /// <remarks>

    /// As a result application access is not possible after this function call

    /// </remarks>

    public void Close()

    {

      // Thread.Abort is not supported on .NET: the threads end their loops, then the session is offline
      m_closed = true;
      // Both threads are joined before ClosePort so neither of them uses the link after it is
      // closed. Their loops check m_closed every few ms, but a Transmit or event handler that is
      // still running delays the join.
      m_transmitterThread.Join();
      m_receiverThread.Join();
      m_HMIMode = 0;
      m_HMItimer.Dispose();

      m_CommLink.ClosePort();

    }



    /// <summary>

    /// Tries to find a correct baudrate from the received message

    /// </summary>

    /// <param name="timeout">Timeout in milliseconds for the autobauder</param>

    /// <returns>Success if the autobauding generates null message that is transmitted and received correctly</returns>

    private int Autobaud(int timeout)

    {

      m_autobaudingCounter = 0;

      // The next chunk from the data link is dropped (see DataReceived), so parsing starts on data
      // that arrives after the search began.
      m_discardFirstData = true;

      m_lastReceivedFrame = 0;



      // Waits for a NULL_NX or NULL_M frame. When m_nullRequired is false, the condition is false
      // after the first pass and the loop exits at once.
      do

      {

        if (m_forceOnline) 
          return (int)SendReceiveResults.Success;


        // This counter is not reset between this wait and the ACK wait below, so with the default
        // 10000 ms both phases together must finish within 10 s.
        if (m_autobaudingCounter >= timeout || m_closed) 
          return (int)SendReceiveResults.Timeout;

        Thread.Sleep(1);

      } while ((m_lastReceivedFrame != (int)HMIFrameTypes.NULL_NX && m_lastReceivedFrame != (int)HMIFrameTypes.NULL_M && m_nullRequired));



      // Simulate null-message reception, if guessed is already were guessed

      if (m_lastReceivedFrame == (int)HMIFrameTypes.NULL_NX && m_nullRequired)

      {

        // The platform is taken from the type of null frame that arrived: NX turns the 2-bit
        // counter off and M turns it on.
        m_connectedDriveType = (int)PlatformType.NX;

        TwoBitCounterEnabled = false;

      }

      else if (m_lastReceivedFrame == (int)HMIFrameTypes.NULL_M && m_nullRequired)

      {

        m_connectedDriveType = (int)PlatformType.M;

        TwoBitCounterEnabled = true;

      }



      m_lastReceivedFrame = 0;

      m_ACKReceived = false;

      // While m_ACKon is false, GenerateAndSend still lets this single ACK out, so one drive frame
      // can be answered during the handshake.
      m_allowOneACK = true;



      //Is ACK possible, surely not allowed by previous drive type received

      //First send without ACK, because we don't know if the drive supports

      //HMI protocol. Just send one NULL-message and

      //if the drive supports HMI protocol, will get ACK.

      //If ACK is not received to this NULL message, HMI-protocol is not

      //supported and there will not be any HMI communication.

      m_ACKon = false;



      // If the platform is neither M nor NX, no null is sent, and the wait below ends only on ACK,
      // ForceOnline or timeout.
      if (m_connectedDriveType == (int)PlatformType.M)

      {

        //Send NULL-M

        if (DebugInfoEvent != null)

          DebugInfoEvent(this, "M-platform drive connected.");



        GenerateAndSend((int)HMIFrameTypes.NULL_M);



      }

      else if (m_connectedDriveType == (int)PlatformType.NX)

      {



        //Send NULL-NX

        if (DebugInfoEvent != null)

          DebugInfoEvent(this, "NX-platform drive connected.");



        GenerateAndSend((int)HMIFrameTypes.NULL_NX);



      }



      //Wait that the complete Null Message is transmitted and ACK is sent by DUT

      do

      {

        if (m_autobaudingCounter >= timeout || m_closed)

        {

          // ACK is switched back on before returning, so a timeout does not leave ACKs and NAKs
          // suppressed.
          m_ACKon = true;

          return (int)SendReceiveResults.Timeout;

        }

        Thread.Sleep(1);

        // When nulls are not required, any received frame ends the wait, not only an ACK.
        if (!m_nullRequired && (m_lastReceivedFrame != 0))

          break;

      } while (!m_forceOnline && !m_ACKReceived);

      m_ACKon = true;

      return (int)SendReceiveResults.Success;

    }



    /// <summary>

    /// This timer event is used to detect the ACK timeouts as well as the idle periods for sending NULL messages.

    /// The timer event is needed to prevent locking 

    /// </summary>

    /// <param name="obj">Object/class reference</param>                

    private void HMITimerEvent(object obj)

    {

      ////Autobauding counter (timeout)

      m_autobaudingCounter += 10;



      ////ACK timeout counter

      m_ACKCounter += 10;



      ////Counter for received HMI protocol frames

      m_HMIFrameReceivedCounter += 10;



      //Counter for Send-Receive messages

      m_sendReceiveCounter += 10;



      //Let the null message counter work only when the connection is made

      if (m_HMIMode == 1 || !m_nullRequired)

      {

        //Count for the NULL Message (many purposes), one null for every second

        m_nullMessageCounter += 10;



        //Send null message, if connection is made and no messages are transmitted

        if (m_nullMessageCounter >= m_ACKTimeout * m_resendCount * 2)

        {

          // With the defaults the interval is 200 * 5 * 2 = 2000 ms. FrameReceived resets this
          // counter, so a null goes out only after 2000 ms without any received frame. ResendCount
          // 0 makes the interval 0, and a null is then sent on every 10 ms tick.
          m_nullMessageCounter = 0;



          if (m_connectedDriveType == (int)PlatformType.M)
            GenerateAndSend((int)HMIFrameTypes.NULL_M);
          else if (m_connectedDriveType == (int)PlatformType.NX)
            GenerateAndSend((int)HMIFrameTypes.NULL_NX);

        }



        //Nothing has arrived from, timeout occurs and set offline

        if (m_HMIFrameReceivedCounter >= (m_ACKTimeout * m_resendCount * 2)+m_ACKTimeout)

        {

          // With the defaults, offline comes at 2000 + 200 = 2200 ms without a frame, so a drive
          // that answers the null within one ACK timeout keeps the link online.
          if(!m_forceOnline)
            m_HMIMode = 0;

          // The next M frame then only records its 2-bit counter instead of being checked.
          m_firstMessageReceivedAfterOffline = false;

        }



      }

    }



    /// <summary>

    /// Thread for transmitting messages

    /// </summary>

    private void TransmitterThread()

    {

      HMIEventArgs frameArgs;

      ArrayList frameArray = new ArrayList();

      int frameType;



      //Infinite loop

      while (!m_closed)

      {

        // The mode is 0 at start and again after the timer's offline timeout. On a serial link
        // this sends the transmitter back to autobauding from whatever state it was in.
        if (m_HMIMode == 0)

        {



          if (DebugInfoEvent != null)

            DebugInfoEvent(this, "HMI mode offline, trying to connect...");



          //Autobauding is only required with  serial datalink

          if (m_usedDataLink == (int)DataLinks.Serial)

          {

            m_transmitterWorkingState = WorkingState.Autobaud;

            if (DebugInfoEvent != null)

              DebugInfoEvent(this, "Started Autobauding...");

          }

          else

          {



            //Set last received frame to zero because of not known what to expect

            m_lastReceivedFrame = 0;



            //No autobauding, because TCP/IP link is used

            if (m_usedDataLink == (int)DataLinks.TCP_IP)

            {

              if (DebugInfoEvent != null)
                DebugInfoEvent(this, "Datalink type TCP/IP. Waiting for message...");

            }

            else if (m_usedDataLink == (int)DataLinks.Unknown)
            {

              if (DebugInfoEvent != null) 
                DebugInfoEvent(this, "Unknown datalink type. Waiting for message...");

            }



            //Waiting until the drive jumps online

            while (m_lastReceivedFrame == 0 && !m_forceOnline && !m_closed)
            {
              // Any frame that FrameReceived records ends this wait.
              Thread.Sleep(1);
            }



            if (DebugInfoEvent != null)
              DebugInfoEvent(this, "HMI mode changed to online.");

            // Non-serial links go online without a null or ACK handshake.
            m_HMIMode = 1;



          }

        }



        switch (m_transmitterWorkingState)

        {

          case WorkingState.Transmit:



            // Next returns null when the read side holds no more messages.
            m_transmitHMIMessage = (HMIMessage)m_transmitBuffer.ActiveReadBuffer.Next();



            if (m_transmitHMIMessage == null)

            {

              // Update is called before sleeping, so messages queued by SendMessage are read on
              // the next pass.
              m_transmitBuffer.Update();



              Thread.Sleep(1);

              continue;

            }



            //Divide the HMI Message into smalled HMI protocol frames

            frameArray = m_messageService.ParseHMIMessageToFrames(m_transmitHMIMessage);



            // Each frame is sent and, when ACK is on and resending is enabled, waited for before
            // the next frame is sent.
            foreach (byte[] frame in frameArray)

            {



              m_transmitMessage.DataField = frame;

              m_DiagnosticCounters[(int)DiagnosticCounter.TransmittedBytes] += (uint)m_transmitMessage.DataField.Length;

              m_DiagnosticCounters[(int)DiagnosticCounter.TransmittedFrames]++;

              // Cleared before Transmit, so an ACK for this frame that the receiver thread sets
              // soon after the frame goes out is not wiped.
              m_ACKReceived = false;

              


              //Send the frame

              m_CommLink.Transmit(m_transmitMessage);



              frameType = m_messageService.GetHMIFrameType(m_transmitMessage.DataField);



              if (FrameSentEvent != null)

              {

                frameArgs = new HMIEventArgs();

                frameArgs.MessageFrame = m_transmitMessage.DataField;

                frameArgs.FrameType = frameType;

                frameArgs.MessageType = (int)FrameDirection.TransmittedFrame;

                FrameSentEvent(this, frameArgs);

              }



              //Force the (ACK) transmit only, to avoid

              //transmitting messages, because in soem cases

              //ACK can be forced off

              if (m_ACKon && !m_resendingDisabled)

              {



                m_ACKCounter = 0;

                m_FramesResent = 0;

                // Clears a NAK left over from an earlier frame so it does not cause an immediate
                // resend of this one.
                m_lastReceivedFrame = 0;



                while (!m_ACKReceived && !m_closed)

                {



                  //ACK timeout occurs or NAK has received

                  if ((m_lastReceivedFrame == (int)HMIFrameTypes.NAK) || (m_ACKCounter >= m_ACKTimeout))

                  {



                    // With the defaults, up to 5 resends are made, and Failed is set after six 200
                    // ms waits, about 1200 ms after the first send.
                    if (m_FramesResent >= m_resendCount)

                    {

                      //Last attempt ended as failure

                      m_sendErrorCode = (int)SendReceiveResults.Failed;

                      // Only the wait for this frame ends here; the foreach goes on with the
                      // remaining frames. A SendReceive in progress sees Failed and returns it.
                      break;

                    }



                    // Cleared so that the same NAK triggers only one resend.
                    m_lastReceivedFrame = 0;



                    m_DiagnosticCounters[(int)DiagnosticCounter.FramesResent]++;

                    m_DiagnosticCounters[(int)DiagnosticCounter.TransmittedBytes] += (uint)m_transmitMessage.DataField.Length;



                    //Retransmit the earlier frame

                    m_CommLink.Transmit(m_transmitMessage);



                    if (FrameSentEvent != null)

                    {

                      frameArgs = new HMIEventArgs();

                      frameArgs.MessageFrame = m_transmitMessage.DataField;

                      frameArgs.FrameType = frameType;

                      frameArgs.MessageType = (int)FrameDirection.TransmittedFrame;

                      FrameSentEvent(this, frameArgs);

                    }



                    m_FramesResent += 1;

                    m_ACKCounter = 0;

                  }



                  Thread.Sleep(1);



                }

              }

            }



            continue;



          case WorkingState.Autobaud:

            // On timeout the state stays Autobaud, so the next pass starts another full search.
            if (Autobaud(m_autobaudingTimeout) == (int)SendReceiveResults.Success)

            {

              if (DebugInfoEvent != null) DebugInfoEvent(this, "Autobauding succeeded.");

              // m_HMIMode is set only after this pause, so SendMessage still returns NoConnection
              // during it.
              Thread.Sleep(200);

              m_HMIMode = 1;

              m_transmitterWorkingState = WorkingState.Transmit;

            }

            continue;

          case WorkingState.Idle:

            //HMI mode change, to send some command

            if (m_HMIMode == 1)

              m_transmitterWorkingState = WorkingState.Transmit;

            else 
              Thread.Sleep(1);

            continue;

        }



        Thread.Sleep(1);



      }

    }



    /// <summary>

    /// Receiving machine for incomming messages

    /// </summary>

    private void ReceiverThread()

    {

      ArrayList frameArray = new ArrayList();

      ArrayList byteArray = new ArrayList();



      int frameType;

      int retVal = 0;

      byte[] hmiFrame = null;



      //Infinite loop

      while (!m_closed)

      {

        //Message is received

        if (m_messageReceived)

          m_reveiverWorkingState = WorkingState.Receive;



        switch (m_reveiverWorkingState)

        {

          case WorkingState.Receive:



            // Drains every queued chunk into the byte buffer before any parsing is done.
            do

            {



              m_receivedMessage = (IMediaMessage)m_receiveBuffer.ActiveReadBuffer.Next();



              if (m_receivedMessage == null)

              {

                // When the read side is empty, Update is called and the read is tried once more,
                // so chunks added since the last update are picked up in the same pass.
                m_receiveBuffer.Update();

                m_receivedMessage = (IMediaMessage)m_receiveBuffer.ActiveReadBuffer.Next();

              }



              if (m_receivedMessage != null && m_receivedMessage.DataField.Length != 0)

              {

                foreach (byte b in m_receivedMessage.DataField)

                  m_receivedMessagesBuffer.Add(b);

              }



            } while (m_receivedMessage != null);



            // Without any bytes there is nothing to parse, so the thread sleeps and polls again.
            if (m_receivedMessagesBuffer.Count == 0)

            {

              Thread.Sleep(1);

              continue;

            }









            // Read data from receivedMessagesBuffer

            // Get a HMI protocol frame from the message buffer

            hmiFrame = null;

            // Results other than FrameComplete and FrameError leave nothing to handle on this
            // pass; the loop reads more data and tries again.
            retVal = m_messageService.GetNextFrame(m_receivedMessagesBuffer, ref hmiFrame);



            // Check that a valid frame is in the memory

            if (retVal == (int)HMIFrameParserCodes.FrameComplete)

            {

              // test frame type, send event to user and test checksum

              frameType = m_messageService.GetHMIFrameType(hmiFrame);

              FrameReceived(hmiFrame, frameType); 

            }

            else if (retVal == (int)HMIFrameParserCodes.FrameError)

            {

              // Parser errors reach FrameReceived as a null frame of type UNKNOWN, which answers
              // with a NAK unless autobauding.
              FrameReceived(null, (int)HMIFrameTypes.UNKNOWN);

            }



            Thread.Sleep(1);

            continue;

          case WorkingState.Idle:

            Thread.Sleep(10);

            continue;

        }

        Thread.Sleep(1);

      }

    }



    /// <summary>

    /// Check received 2-bit counter 

    /// </summary>

    /// <param name="message">Hmi protocol frame</param>

    /// <param name="frameType">Received hmi frame type</param>

    /// <returns>True is 2-bit cound correct</returns>

    private bool Check2bitCounter(ref byte[] message, int frameType)

    {

      // The counter is the low two bits of byte 2 and must rise by one modulo 4: after 1 only 2 is
      // accepted, and after 3 only 0.
      bool status = false;



      // NULL-M/X may have different 2bit counter on

      // old and on new platform if DUT is already running.

      // It can confuse the result. Fix this by skipping

      // 2bit counter check for drive comming online.



      // If 2bit counter is not in use

      if (TwoBitCounterEnabled == false)

      {

        status = true;

      }

      // If NX drive

      else if (m_connectedDriveType != (int)PlatformType.M)

      {

        // Record 2bit counter

        m_twoBitReceiveCounter = message[2] & 0x03;

        // On NX the counter is only recorded and never fails.
        return true;

      }

      else // M drive flow starts here

      {

        // Check if NULL-M received

        if (frameType == (int)HMIFrameTypes.NULL_M)

        {

          // NULL-M message has wrong 2bit counter status if it is not

          // continuos

          m_twoBitReceiveCounter = message[2] & 0x03;

          // A NULL_M re-syncs the reference value without a check.
          return true;

        }



        // If not running continuity test

        if (m_firstMessageReceivedAfterOffline == false)

        {

          // Record 2bit counter and allow next message

          m_firstMessageReceivedAfterOffline = true;

          // The first M frame after going offline only sets the reference; the timer clears this
          // flag at the offline timeout.
          m_twoBitReceiveCounter = message[2] & 0x03;

          return true;

        }



        // Normal continuity test flow



        if ((message[2] & 0x03) == 0)

        {

          // 0b00 -> 0b11

          if (m_twoBitReceiveCounter == 0x03)

            status = true;

          else

            status = false;

        }

        else if ((message[2] & 0x03) - 1 == m_twoBitReceiveCounter)

        {

          // x+1 -> x

          status = true;

        }

        else

        {

          status = false;

        }



        // Recorded even after a mismatch, so one lost frame costs one error rather than one per
        // following frame.
        m_twoBitReceiveCounter = message[2] & 0x03;



        if (status == false)

          m_DiagnosticCounters[(int)DiagnosticCounter.TwoBitCounterErrors]++;

      }



      return status;

    }



    /// <summary>

    /// Handles the error messages arrived from the data link. 

    /// </summary>

    /// <param name="sender">Sender object</param>

    /// <param name="e">Event arguments</param>

    private void ErrorReceived(object sender, EventArgs e)

    {

      int errorCode = m_usedDataLink;

    }



    /// <summary>

    /// Message received from the datalink layer

    /// </summary>

    /// <param name="sender">Sender object</param>

    /// <param name="e">Event arguments</param>

    private void DataReceived(object sender, EventArgs e)

    {

      IMediaMessage receivedMessage = null;



      // Create received message

      receivedMessage = new DataLinkMessage();



      if (receivedMessage != null)

      {

        // Read raw data from media to message buffer

        receivedMessage.DataField = m_CommLink.GetReceivedMessage();



        // Every byte is added as two hex digits, e.g. 10 becomes " 0A"; the text is built even
        // when nobody listens.
        string debugText = "Data received [" + receivedMessage.DataField.Length + "]: ";

        foreach (byte b in receivedMessage.DataField)

        {

          debugText = debugText + " " + b.ToString("X2");

        }



        if (DebugInfoEvent != null)

          DebugInfoEvent(this, debugText); 





        // discard the data

        if (m_discardFirstData == false)

        {



          // And add a new dataFrame to receive buffer (e.g. may be accessed by thread 2)

          m_receiveBuffer.ActiveWriteBuffer.Add(receivedMessage);

        }

        else

        {

          // Only one chunk is dropped for each time Autobaud sets the flag.
          m_discardFirstData = false;

        }



        m_messageReceived = true;



      } 

    }



    /// <summary>

    /// Message received from the SerialPort

    /// </summary>

    /// <param name="messageFrame">A message in form of the byte array</param>

    /// <param name="frameType">Type of the received HMI frame</param>

    private void FrameReceived(byte[] messageFrame, int frameType)

    {

      HMIEventArgs frameArgs;



      //Indicate the last received frame type, used in com setup

      m_lastReceivedFrame = frameType;





      //Write HMI debug logger that a full Frame is received

      if (FrameReceivedEvent != null && m_transmitterWorkingState != WorkingState.Autobaud)

      {

        frameArgs = new HMIEventArgs();

        frameArgs.MessageFrame = messageFrame;

        frameArgs.FrameType = frameType;

        frameArgs.MessageType = (int)FrameDirection.ReceivedFrame;

        FrameReceivedEvent(this, frameArgs);

      }



      //Connection is not yet made, because timeout event has set HMI offline

      //Though drive reond to null message with ACK

      if (frameType != (int)HMIFrameTypes.UNKNOWN)

      {

        // UNKNOWN frames do not keep the connection alive and are not counted as bytes. For parser
        // errors messageFrame is null, so reading Length here would throw.
        m_HMIFrameReceivedCounter = 0;

        m_nullMessageCounter = 0;

        m_DiagnosticCounters[(int)DiagnosticCounter.ReceivedBytes] += (uint)messageFrame.Length;

      }



      switch (frameType)

      {

        case (int)HMIFrameTypes.ACK:

          m_DiagnosticCounters[(int)DiagnosticCounter.ACKsReceived]++;

          m_ACKReceived = true;

          break;



        case (int)HMIFrameTypes.NAK:



          m_DiagnosticCounters[(int)DiagnosticCounter.NAKsReceived]++;

          //nothing here because the nak is forced at the transmitter thread

          //and the same problem with the ExpectAck method

          break;



        case (int)HMIFrameTypes.BLOCK:

          if (m_checksumCalc.TestChecksum(messageFrame))

          {

            // The ACK goes out after the checksum passes but before the 2-bit check, so a frame
            // with a counter mismatch is acknowledged but not stored.
            GenerateAndSend((int)HMIFrameTypes.ACK);

            if (Check2bitCounter(ref messageFrame, frameType))

            {

              m_receivedHMIFrames.Add(messageFrame);

              m_DiagnosticCounters[(int)DiagnosticCounter.ReceivedFrames]++;

            }



          }

          else

            GenerateAndSend((int)HMIFrameTypes.NAK);

          break;



        case (int)HMIFrameTypes.LAST_BLOCK:

          if (m_checksumCalc.TestChecksum(messageFrame))

          {

            GenerateAndSend((int)HMIFrameTypes.ACK);

            if (Check2bitCounter(ref messageFrame, frameType))

            {

              // The last block completes the message from all frames collected so far.
              m_receivedHMIFrames.Add(messageFrame);



              // Frame array must be parsed to message

              m_receivedHMIMessage = m_messageService.ParseHMIFramesToMessage(m_receivedHMIFrames);



              m_DiagnosticCounters[(int)DiagnosticCounter.ReceivedFrames]++;

              if (m_receivedHMIMessage != null)

              {

                m_DiagnosticCounters[(int)DiagnosticCounter.ReceivedMessages]++;



                // generate an HMI message event to the user

                if (MessageReceivedEvent != null)

                  MessageReceivedEvent(this, m_receivedHMIMessage);



              }

              else

              {

                // Message parsing failed because of missing block frame

                if (DebugInfoEvent != null)

                  DebugInfoEvent(this, "Could not parse message, because of missing block.");

              }

            }



          }

          else

            GenerateAndSend((int)HMIFrameTypes.NAK);

          break;



        case (int)HMIFrameTypes.NULL_M:

          Check2bitCounter(ref messageFrame, frameType);

          m_DiagnosticCounters[(int)DiagnosticCounter.NullMReceived]++;

          // Nulls are answered subject to m_ACKon and m_allowOneACK; this is how the drive's null
          // is acknowledged during autobauding.
          GenerateAndSend((int)HMIFrameTypes.ACK);





          break;



        case (int)HMIFrameTypes.NULL_NX:

          Check2bitCounter(ref messageFrame, frameType);

          m_DiagnosticCounters[(int)DiagnosticCounter.NullNXReceived]++;

          GenerateAndSend((int)HMIFrameTypes.ACK);

          break;



        case (int)HMIFrameTypes.UNKNOWN:

          m_unknownMessagesReceived++;

          // During autobauding, unknown frames are only counted.
          if (m_transmitterWorkingState != WorkingState.Autobaud)

            //Send NAK to the injured message

            GenerateAndSend((int)HMIFrameTypes.NAK);

          break;

        default:

          // Any other frame type throws on the receiver thread. An unhandled exception there ends
          // the thread and, under the default .NET policy, the process.
          throw new Exception("Error. Should not get here."); //should not happen

      }

    }



    /// <summary>

    /// Generates and sends a specific HMI-Frame

    /// </summary>

    /// <param name="iHMIFrameType">The type of the HMI frame to be generated and sent</param>

    private void GenerateAndSend(int iHMIFrameType)

    {

      IMediaMessage transmitMessage = new DataLinkMessage();



      switch (iHMIFrameType)

      {

        case (int)HMIFrameTypes.NULL_M:
          // ForceOnline turns this flag off, so no NULL_M frames are sent while it is set.
          if (m_nullMessageSendingOn)
          {
            transmitMessage.DataField = m_messageService.GenerateNullMMessage();
            m_DiagnosticCounters[(int)DiagnosticCounter.TransmittedBytes] += (uint)transmitMessage.DataField.Length;
            m_CommLink.Transmit(transmitMessage);
          }
          break;
          



        case (int)HMIFrameTypes.NULL_NX:
          if (m_nullMessageSendingOn)
          {
            transmitMessage.DataField = m_messageService.GenerateNullNXMessage();
            m_DiagnosticCounters[(int)DiagnosticCounter.TransmittedBytes] += (uint)transmitMessage.DataField.Length;
            m_CommLink.Transmit(transmitMessage);
          }
          break;



        case (int)HMIFrameTypes.ACK:
          // While ACK is on, every ACK is sent.
          if (m_ACKon)
          {
            m_DiagnosticCounters[(int)DiagnosticCounter.ACKsSent] += 1;
            transmitMessage.DataField = m_messageService.GenerateAckMessage();
            m_DiagnosticCounters[(int)DiagnosticCounter.TransmittedBytes] += (uint)transmitMessage.DataField.Length;
            m_CommLink.Transmit(transmitMessage);
          }
          else if (m_allowOneACK)
          {
            // The flag is cleared before sending, so exactly one ACK passes while ACK is off.
            m_allowOneACK = false;
            m_DiagnosticCounters[(int)DiagnosticCounter.ACKsSent] += 1;
            transmitMessage.DataField = m_messageService.GenerateAckMessage();
            m_DiagnosticCounters[(int)DiagnosticCounter.TransmittedBytes] += (uint)transmitMessage.DataField.Length;
            m_CommLink.Transmit(transmitMessage);
          }
          break;


        case (int)HMIFrameTypes.NAK:
          // NAKs have no one-shot exception and are suppressed whenever ACK is off.
          if (m_ACKon)
          {
            m_DiagnosticCounters[(int)DiagnosticCounter.NAKsSent]++;
            transmitMessage.DataField = m_messageService.GenerateNakMessage();
            m_DiagnosticCounters[(int)DiagnosticCounter.TransmittedBytes] += (uint)transmitMessage.DataField.Length;
            m_CommLink.Transmit(transmitMessage);
          }
          break;

        default:
          // An unknown type throws on the calling thread, which may be the timer, receiver or
          // transmitter thread.
          throw new Exception("Error. Should not get here."); //should not happen
      }



      //Invoke the frame sent event
      if (FrameSentEvent != null && m_transmitterWorkingState != WorkingState.Autobaud)
      {
        HMIEventArgs frameArgs = new HMIEventArgs();
        frameArgs.MessageFrame = transmitMessage.DataField;
        frameArgs.FrameType = iHMIFrameType;
        frameArgs.MessageType = (int)FrameDirection.TransmittedFrame;
        FrameSentEvent(this, frameArgs);
      }

    }



    /// <summary>

    /// Sends the HMI message.

    /// </summary>

    /// <param name="message">HMI message (data can be up to 512 bytes).</param>

    /// <returns>Status code of the send result</returns>

    /// <remarks>When calling the message is added to the buffer and the function returns the immediately.

    /// If the message is streamed, the status of the response message will written to the old callback function 

    /// If the message is request, you need to poll the GetStatus method.</remarks>

    public int SendMessage(HMIMessage message)

    {

      // Valid lengths are 1 to MaxMessageDataSize, 512 by default. A null message or DataField
      // throws instead.
      if (message.DataField.Length < 1 || message.DataField.Length > m_maxMessageDataSize)

        return (int)SendReceiveResults.WrongMessageLength;



      // Counted before the online check, so attempts made while offline are included.
      m_DiagnosticCounters[(int)DiagnosticCounter.TransmittedMessages]++;



      if (m_HMIMode == 1)

      {

        m_transmitBuffer.ActiveWriteBuffer.Add(message);



        // Raised when the message is queued, not when it reaches the wire.
        if (MessageSentEvent != null)
          MessageSentEvent(this, message);

        // Transmitting means only that the message is queued; the transmitter thread sends it
        // later.
        return (int)SendReceiveResults.Transmitting;

      }



      return (int)SendReceiveResults.NoConnection;

    }



    /// <summary>

    /// Sends the message with HMIMessageType.SendReceive and waits

    /// for the response message. The method is blocking so the application cannot

    /// run other commands during the function call.

    /// </summary>

    /// <param name="outMessage">Byte array containing the message object, header and data.</param>

    /// <param name="inMessage">Received response messages.</param>

    /// <param name="waittimeInMs">Message timeout</param>

    /// <returns>Status code of the send result</returns>

    private int SendReceive(HMIMessage outMessage, out HMIMessage inMessage, int waittimeInMs)

    {

      // The lock makes blocking calls take turns so two callers never wait on the same
      // m_receivedHMIMessage; SendWriteWithResponse and SendWrite take the same lock.
      lock (this)

      {

        int retStat;



        outMessage.Type = (int)HMIMessageTypes.HMIMSG_READ;

        // The timeout runs from here in 10 ms timer steps, so 95 ms actually waits until the
        // counter reaches 100.
        m_sendReceiveCounter = 0;



        inMessage = null;

        // Cleared so that a message received earlier is not taken as the response. Any message
        // completed after this point counts as the response.
        m_receivedHMIMessage = null;



        if ((retStat = SendMessage(outMessage)) != (int)SendReceiveResults.Transmitting)

          return retStat;



        // Wait until status changes to waitingResponse

        m_sendErrorCode = (int)SendReceiveResults.Transmitting;



        while (m_receivedHMIMessage == null)

        {

          if (m_sendReceiveCounter >= waittimeInMs || m_closed)

            return (int)SendReceiveResults.Timeout;



          // Check for error codes

          if (m_sendErrorCode != (int)SendReceiveResults.Transmitting)

            return m_sendErrorCode;



          Thread.Sleep(1);

        }



        inMessage = m_receivedHMIMessage;



        return (int)SendReceiveResults.Success;

      }



    }



    /// <summary>

    /// Sends the message with HMIMessageType.WriteWithResponse and waits

    /// for the response message. The method is blocking so the application cannot

    /// run other commands during the function call.

    /// </summary>

    /// <param name="outMessage">Byte array containing the message object, header and data.</param>

    /// <param name="inMessage">Received response messages.</param>

    /// <param name="waittimeInMs">Message timeout</param>

    /// <returns>Status code of the send result</returns>

    private int SendWriteWithResponse(HMIMessage outMessage, out HMIMessage inMessage, int waittimeInMs)

    {

      lock (this)

      {

        int retStat;



        outMessage.Type = (int)HMIMessageTypes.HMIMSG_WRITE_WITH_RESPONSE;

        // Same timeout and response handling as SendReceive.
        m_sendReceiveCounter = 0;



        inMessage = null;

        m_receivedHMIMessage = null;



        if ((retStat = SendMessage(outMessage)) != (int)SendReceiveResults.Transmitting)

          return (int)retStat;



        // Wait until status changes to waitingResponse

        m_sendErrorCode = (int)SendReceiveResults.Transmitting;



        while (m_receivedHMIMessage == null)

        {

          if (m_sendReceiveCounter >= waittimeInMs || m_closed)

            return (int)SendReceiveResults.Timeout;



          // Check for error codes

          if (m_sendErrorCode != (int)SendReceiveResults.Transmitting)

            return m_sendErrorCode;



          Thread.Sleep(1);

        }



        inMessage = m_receivedHMIMessage;



        return (int)SendReceiveResults.Success;



      }

    }



    /// <summary>

    /// Sends the message with HMIMessageType.Write (no response needed).

    /// The method is blocking so the application cannot

    /// run other commands during the function call.

    /// </summary>

    /// <param name="outMessage">Byte array containing the message object, header and data.</param>

    /// <returns>Status code of the send result</returns>

    private int SendWrite(HMIMessage outMessage)

    {

      lock (this)

      {

        outMessage.Type = (int)HMIMessageTypes.HMIMSG_WRITE;

        int retVal = SendMessage(outMessage);



        return retVal;

      }

    }



    /// <summary>

    /// Sends the HMI object request message and waits for the response message. 

    /// </summary>

    /// <param name="MsgObject">Message object type (0...255)</param>

    /// <param name="outMessage">Output message containing the header and data</param>

    /// <param name="inMessage">Received response messages</param>

    /// <param name="waittimeInMs">Message timeout in milliseconds</param>

    /// <returns>Status code of the send result</returns>

    public int SendReceive(int MsgObject, byte[] outMessage, out byte[] inMessage, int waittimeInMs)

    {

      HMIMessage receiveMsg = new HMIMessage();

      HMIMessage sendMsg = new HMIMessage();

      // Reading outMessage[0] throws on an empty array before SendMessage can return
      // WrongMessageLength.
      byte head = outMessage[0];



      // Values above 255 wrap when cast to byte, e.g. 300 becomes 44.
      sendMsg.Object = (byte)MsgObject;

      sendMsg.DataField = outMessage;



      int retStat = SendReceive(sendMsg, out receiveMsg, waittimeInMs);



      if (retStat != (int)SendReceiveResults.Success)

      {

        // On any result other than Success, inMessage is null.
        inMessage = null;

        return retStat;

      }

      else

        inMessage = receiveMsg.DataField;



      return retStat;

    }



    /// <summary>

    /// Sends the HMI object request message and waits for the response message. 

    /// The method is blocking so the application cannot

    /// run other commands during the function call.

    /// </summary>

    /// <param name="MsgObject">Message object type (0...28)</param>

    /// <param name="outMessage">Output message containing the header and data.</param>

    /// <param name="inMessage">Received response messages.</param>

    /// <param name="waittimeInMs">Message timeout</param>

    /// <returns>Status code of the send result</returns>

    public int SendWriteWithResponse(int MsgObject, byte[] outMessage, out byte[] inMessage, int waittimeInMs)

    {

      HMIMessage receiveMsg = new HMIMessage();

      HMIMessage sendMsg = new HMIMessage();

      byte head = outMessage[0];



      // Same byte cast as SendReceive, e.g. 256 becomes 0.
      sendMsg.Object = (byte)MsgObject;

      sendMsg.DataField = outMessage;



      int retStat = SendWriteWithResponse(sendMsg, out receiveMsg, waittimeInMs);



      if (retStat != (int)SendReceiveResults.Success)

      {

        inMessage = null;

        return retStat;

      }

      else

        inMessage = receiveMsg.DataField;



      return retStat;

    }



    /// <summary>

    /// Sends the HMI object request message and waits for the response message. 

    /// The method is blocking so the application cannot

    /// run other commands during the function call.

    /// </summary>

    /// <param name="MsgObject">Message object type (0...255)</param>

    /// <param name="outMessage">Output message containing the header and data.</param>

    /// <param name="inMessage">Received response messages.</param>

    /// <param name="waittimeInMs">Message timeout</param>

    /// <returns>Status code of the send result</returns>

    public int SendReceive(int MsgObject, IProtocolMessage outMessage, IProtocolMessage inMessage, int waittimeInMs)

    {

      HMIMessage sendMsg = new HMIMessage();

      HMIMessage receiveMsg = new HMIMessage();

      sendMsg.Object = (byte)MsgObject;

      sendMsg.DataField = outMessage.DataField;



      int retStat = SendReceive(sendMsg, out receiveMsg, waittimeInMs);

      // On failure receiveMsg is null, because the private overload sets it to null first, so
      // inMessage keeps its previous DataField.
      if (inMessage != null && receiveMsg != null)

      {

        inMessage.DataField = receiveMsg.DataField;

      }



      return retStat;

    }



    /// <summary>

    /// Sends the HMI object request message and waits for the response message. 

    /// The method is blocking so the application cannot

    /// run other commands during the function call.

    /// </summary>

    /// <param name="MsgObject">Message object type (0...255)</param>

    /// <param name="outMessage">Output message containing the header and data</param>

    /// <param name="inMessage">Received response messages</param>

    /// <param name="waittimeInMs">Message timeout in milliseconds</param>

    /// <returns>Status code of the send result</returns>

    public int SendWriteWithResponse(int MsgObject, IProtocolMessage outMessage, IProtocolMessage inMessage, int waittimeInMs)

    {

      HMIMessage sendMsg = new HMIMessage();

      HMIMessage receiveMsg = new HMIMessage();

      sendMsg.Object = (byte)MsgObject;

      sendMsg.DataField = outMessage.DataField;



      int retStat = SendWriteWithResponse(sendMsg, out receiveMsg, waittimeInMs);

      // As in SendReceive, a failure leaves inMessage unchanged.
      if (inMessage != null && receiveMsg != null)

      {

        inMessage.DataField = receiveMsg.DataField;

      }



      return retStat;

    }



    /// <summary>

    /// Sends the message with HMIMessageType.SendWrite and no response waiting. 

    /// The method is blocking so the application cannot

    /// run other commands during the function call.

    /// </summary>

    /// <param name="MsgObject">Message object type (0...255)</param>

    /// <param name="outMessage">Output message containing the header and data.</param>

    /// <returns>Status code of the send result</returns>

    public int SendWrite(int MsgObject, IProtocolMessage outMessage)

    {

        HMIMessage sendMsg = new HMIMessage();

        HMIMessage inMessage = new HMIMessage();



        sendMsg.Object = (byte)MsgObject;

        sendMsg.DataField = outMessage.DataField;



        // Returns once the message is queued, or with NoConnection or WrongMessageLength.
        return SendWrite(sendMsg);

    }



    /// <summary>

    /// Gets the diagnostic counter.

    /// </summary>

    /// <param name="counter">Diagnostic counter type</param>

    /// <returns>Counter value</returns>

    public uint GetCounter(DiagnosticCounter counter)

    {

      // A value outside the enum range throws IndexOutOfRangeException.
      return m_DiagnosticCounters[(int)counter];

    }



    /// <summary>

    /// Gets all the counters in a Data Table

    /// </summary>

    /// <returns>Table with the counter names and values</returns>

    public DataTable GetCounters()

    {

      DataTable counters = new DataTable();

      counters.TableName = "Counters";

      // Columns added by name only are of type string, so the counter values are stored as text.
      counters.Columns.Add("Name");

      counters.Columns.Add("Value");



      DataRow row = counters.NewRow();

      row["Name"] = "Transmitted Messages";

      row["Value"] = m_DiagnosticCounters[(int)DiagnosticCounter.TransmittedMessages];

      counters.Rows.Add(row);



      row = counters.NewRow();

      row["Name"] = "Received Messages";

      row["Value"] = m_DiagnosticCounters[(int)DiagnosticCounter.ReceivedMessages];

      counters.Rows.Add(row);



      row = counters.NewRow();

      row["Name"] = "Transmitted Frames";

      row["Value"] = m_DiagnosticCounters[(int)DiagnosticCounter.TransmittedFrames];

      counters.Rows.Add(row);



      row = counters.NewRow();

      row["Name"] = "Received Frames";

      row["Value"] = m_DiagnosticCounters[(int)DiagnosticCounter.ReceivedFrames];

      counters.Rows.Add(row);



      row = counters.NewRow();

      row["Name"] = "ACKs Sent";

      row["Value"] = m_DiagnosticCounters[(int)DiagnosticCounter.ACKsSent];

      counters.Rows.Add(row);



      row = counters.NewRow();

      row["Name"] = "ACKs Received";

      row["Value"] = m_DiagnosticCounters[(int)DiagnosticCounter.ACKsReceived];

      counters.Rows.Add(row);



      row = counters.NewRow();

      row["Name"] = "NAKs Sent";

      row["Value"] = m_DiagnosticCounters[(int)DiagnosticCounter.NAKsSent];

      counters.Rows.Add(row);



      row = counters.NewRow();

      row["Name"] = "NAKs Received";

      row["Value"] = m_DiagnosticCounters[(int)DiagnosticCounter.NAKsReceived];

      counters.Rows.Add(row);



      row = counters.NewRow();

      row["Name"] = "Received New Style Null Messages";

      row["Value"] = m_DiagnosticCounters[(int)DiagnosticCounter.NullMReceived];

      counters.Rows.Add(row);



      row = counters.NewRow();

      row["Name"] = "Received Old Style Null Messages";

      row["Value"] = m_DiagnosticCounters[(int)DiagnosticCounter.NullNXReceived];

      counters.Rows.Add(row);



      row = counters.NewRow();

      row["Name"] = "Frames Resent";

      row["Value"] = m_DiagnosticCounters[(int)DiagnosticCounter.FramesResent];

      counters.Rows.Add(row);



      row = counters.NewRow();

      row["Name"] = "2bit Counter Errors";

      row["Value"] = m_DiagnosticCounters[(int)DiagnosticCounter.TwoBitCounterErrors];

      counters.Rows.Add(row);



      row = counters.NewRow();

      row["Name"] = "Transmitted Bytes";

      row["Value"] = m_DiagnosticCounters[(int)DiagnosticCounter.TransmittedBytes];

      counters.Rows.Add(row);



      row = counters.NewRow();

      row["Name"] = "Received Bytes";

      row["Value"] = m_DiagnosticCounters[(int)DiagnosticCounter.ReceivedBytes];

      counters.Rows.Add(row);



      return counters;

    }



    /// <summary>

    /// Clears the desired counter.

    /// </summary>

    /// <param name="counter">Diagnostic counter type</param>

    public void ClearCounter(DiagnosticCounter counter)

    {

      m_DiagnosticCounters[(int)counter] = 0;

    }



    /// <summary>

    /// Clears the all the counters.

    /// </summary>

    public void ClearCounters()

    {

      for (int i = 0; i < m_DiagnosticCounters.Length; i++)

        m_DiagnosticCounters[i] = 0; ;

    }



    #region Properties



    /// <summary>

    /// Gets or sets MaxMessageDataSize , Maximum size of application message. Default 512.

    /// </summary>

    public uint MaxMessageDataSize

    {

      get { return (m_maxMessageDataSize); }

      // 0 is clamped to 1, so the smallest setting allows 1-byte messages only.
      set { if (value < 1) m_maxMessageDataSize = 1; else m_maxMessageDataSize = value; }

    }



    /// <summary>

    /// Gets or sets the MaxBlockDataSize , Maximum size of one data block. Used to split large messages into smaller ones. Default 512.

    /// </summary>

    public uint MaxBlockDataSize

    {

      get { return (m_messageService.MaxBlockDataSize); }

      // Same clamp to 1 as MaxMessageDataSize.
      set { if (value < 1) m_messageService.MaxBlockDataSize = 1; else m_messageService.MaxBlockDataSize = value; }

    }



    /// <summary>

    /// Gets or sets the ACKTimeout, Number of milliseconds from data send until ACK has arrived.

    /// </summary>

    public uint ACKTimeout

    {

      get { return m_ACKTimeout; }

      // Also scales the null interval (ACKTimeout * ResendCount * 2) and the offline timeout (that
      // value plus ACKTimeout).
      set { m_ACKTimeout = value; }

    }



    /// <summary>

    /// Gets or sets the ResendCount, Number of retries after ACK has not arrived within the ACK timeout.

    /// </summary>

    public byte ResendCount

    {

      get { return m_resendCount; }

      // 0 disables resends, and it also makes the null interval 0, so a null is sent on every 10
      // ms tick.
      set { m_resendCount = value; }

    }



    /// <summary>

    /// Gets the reference to the actual physical communication link layer object 

    /// and provides a means to control the physical communication layer directly.

    /// Used only for debugging purposes.

    /// </summary>

    public IDataLinkLayer CommLinkObject

    {

      get { return m_CommLink; }

    }



    /// <summary>

    /// Gets the mode.

    /// </summary>

    /// <returns>0, if no communication is established and 1, if communication is on</returns>

    public int GetMode()

    {

      return m_HMIMode;

    }



    /// <summary>

    /// Indicates whether the 2-bit counter is used on the HMI frames. Default is true.

    /// </summary>

    public bool TwoBitCounterEnabled

    {

      get

      {

        return (m_messageService.TwoBitCounterOn);

      }

      set

      {

        m_messageService.TwoBitCounterOn = value;

      }

    }



    /// <summary>

    /// Gets or sets the platform type. Value M forces to use M-platform and vice versa.

    /// Last message received indicates the platform type incase of Autobaud.

    /// </summary>

    public PlatformType Platform

    {

      get { return (PlatformType)m_connectedDriveType; }

      // Values other than M and NX leave the 2-bit counter setting as it was.
      set { if ((int)value == (int)PlatformType.M) TwoBitCounterEnabled = true; else if (value == PlatformType.NX) TwoBitCounterEnabled = false; m_connectedDriveType = (int)value; }

    }



    /// <summary>

    /// Is null message required by autobauding. If false, platform type canno be

    /// resolved 

    /// </summary>

    public bool RequireNull

    {

      get { return m_nullRequired; }

      // When false, autobauding does not wait for a null and cannot tell the platform, and the
      // timer sends nulls even while offline.
      set { m_nullRequired = value; }

    }



    /// <summary>

    /// Forces connection to online-mode that means all connection status

    /// check is turned off and idele special messages are not sent.

    /// </summary>

    public bool ForceOnline

    {

      get { return m_forceOnline; }

      set { 

        // Clearing the flag re-enables nulls but does not set the mode back; that happens only at
        // the next offline timeout.
        m_forceOnline = value; 

        if(m_forceOnline){ 

          m_HMIMode = 1;

          if(DebugInfoEvent != null)

            DebugInfoEvent(this, "HMI forced to online-mode.");

        }

        m_nullMessageSendingOn = !m_forceOnline;



      }

    }

    #endregion



  }

}
