/*
 * Talks to a device bootloader over a serial port adapter using two background threads and a
 * timer. The port's data handler pushes raw byte chunks into an inbound queue. A receiver thread
 * drains them into one shared byte list. Depending on the receiver mode, it either parses boot
 * frames and raises the frame and error events, or classifies the device's reply into a shared
 * field. Packets queued by EnqueueFrame are serialized and written by a sender thread, while sync,
 * reset and handshake bytes are written directly. RunSession puts the receiver in handshake mode
 * and polls that shared reply type, timed by a timer-driven counter, until sync succeeds or time
 * runs out.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;


namespace App.Bootloader {
	/// <summary>
	/// class for using the serial mboot functionality,
	/// frames are queued and sent by a thread of their own
	/// without waiting for a frame to return
	/// </summary>
	public class BootloaderClient : ReceiverBase {
		/// this happens after parsing a script command frame
		public delegate void ScriptCommandFrameHandler(object sender, byte level, byte type, Mboot.ScriptCommandFrame scFrame);
		/// <summary>
		/// Raised only for short frames (first payload byte 0x01) that also convert into a command
		/// frame; the level argument carries the transfer frame's flags.
		/// </summary>
		public event ScriptCommandFrameHandler ScriptCommandFrameReceived;

		/// this happens after parsing a msg
		public delegate void TransferFrameHandler(object sender, Packet tFrame);
		/// <summary>
		/// Raised for every transfer frame the parser detects, before the status check, so status
		/// frames of type 0xE0 reach handlers too.
		/// </summary>
		public event TransferFrameHandler TransferFrameReceived;
		/// this happens after parsing an extended frame
		public delegate void ScriptFrameHandler(object sender, byte level, byte type, ExtendedBootFrame scFrame);
		/// <summary>
		/// Raised only for frames whose first payload byte is 0x02 and that parse without error.
		/// </summary>
		public event ScriptFrameHandler ScriptFrameReceived;
		/// this happens when a msg could not be parsed
		public delegate void ErrorCodeHandler(object sender, int errorcode);
		/// <summary>
		/// Receives the parser code when detection, sub-frame parsing or command-frame filling ends
		/// in a non-OK result; a zero result from detection raises nothing.
		/// </summary>
		public event ErrorCodeHandler ErrorReceived;

		/// fires of when debug info for the script interface is generated
		public event DebugInfoHandler Notified;

		/// <summary>
		/// Frame source shared with the parser and used by the GetCommandFrame lookups.
		/// </summary>
		IFrameSource sCG; 
		/// <summary>
		/// Inbound queue of raw byte chunks, filled by serialPort_DataReceived and drained by the
		/// receiver thread.
		/// </summary>
		FrameQueue MSGs;

		/// <summary>
		/// Last reply type seen in handshake mode; written by the receiver thread and by
		/// RunSession, which polls it.
		/// </summary>
		BootLoaderProtocol.receivedType rT;
		/// <summary>
		/// Accumulated received bytes handed to the parser; guarded by locking the list itself.
		/// </summary>
		System.Collections.Generic.List<byte> recArray;
		/// <summary>
		/// Outbound packets waiting for the sender thread.
		/// </summary>
		FrameQueue tFrameMSGs;

		Thread threadSubscribeMSGs;
		Thread threadSendMSGs;
		SerialPortAdapter serialPort;
		BootLoaderProtocol msgParser;

		/// <summary>
		/// Set by RunSession and not cleared here, so hex logging stays on after the first session.
		/// </summary>
		bool _writeRXLog;	//logs the data sent to and received from the serial port

		UInt32 totalBytesWritten;
		/// <summary>
		/// Advanced by 100 on each 100 ms timer tick, so it works as an elapsed-milliseconds clock;
		/// RunSession zeroes it and compares it with its timeout.
		/// </summary>
		UInt32 totalBytesRead;
		UInt32 frameID;
		System.Threading.TimerCallback timerDelegate;
		Timer timerFeedback;

		enum receiverMode{
			NormalOperation,
			ResetAndHandshake,
		}
		
		/// <summary>
		/// Selects what the receiver thread does with buffered bytes; unassigned, it starts as
		/// NormalOperation.
		/// </summary>
		receiverMode recMode;

		/// <summary>
		/// constructor for the script interface 
		/// </summary>
		/// <param name="_serialPort">the serialport to interface</param>
		/// <param name="frameSourceName">passed on to the source the command frames are taken from</param>
		public BootloaderClient(SerialPortAdapter _serialPort, string frameSourceName)
		{
			rT = BootLoaderProtocol.receivedType.RT_NOTHING;
			MSGs = new FrameQueue();
			recArray = new List<byte>();
			tFrameMSGs = new FrameQueue();
			_writeRXLog = false;

			// Threads and the timer start before the port opens; any failure aborts the started
			// threads and is rethrown as a plain Exception carrying only the original message.
			try
			{
				sCG = new IFrameSource(frameSourceName);
				msgParser = new BootLoaderProtocol(sCG);

				threadSubscribeMSGs = new Thread(new ThreadStart(subscribeMSGs));
				threadSendMSGs = new Thread(new ThreadStart(sendMSGs));
				threadSubscribeMSGs.Start();
				threadSendMSGs.Start();

				this.timerDelegate = new TimerCallback(feedbackCallback);
				this.timerFeedback = new Timer(timerDelegate);
				// First tick fires immediately, then every 100 ms.
				this.timerFeedback.Change(0, 100);

				serialPort = _serialPort;
				serialPort.DataReceived += new EventHandler(serialPort_DataReceived);
				serialPort.ErrorReceived += new EventHandler(serialPort_ErrorReceived);
				// Only RS232 ports are forced to 9600 baud before opening; other port types keep
				// their settings.
				if (serialPort.GetPortType().ToString() == "RS232")
				{
					DataFrame settings = (DataFrame)serialPort.GetSettings();
					settings.BaudRate = 9600;
					serialPort.SetSettings(settings);
				}
				serialPort.Open();
			}
			catch (Exception e)
			{
				cleanUP();
				throw new Exception(e.Message);
			}
		}

		///<summary>Callback that is used by the thread timer.</summary>
		private void feedbackCallback(object state)
		{
			// Each tick adds 100 to all three counters; with totalBytesRead zeroed by RunSession,
			// a timeout of 3000 is reached after about 30 ticks, roughly three seconds.
			totalBytesWritten += 100;
			totalBytesRead += 100;
			frameID += 100;
		}

		/// <summary>
		/// Receiver thread loop: runs forever, processing buffered bytes about every 20 ms and
		/// polling every 10 ms while nothing is buffered.
		/// </summary>
		private void subscribeMSGs()
		{
			int res;
			byte fType;
			Packet tFrame = null;
			SerializedFrame shortFrame = null;
			Mboot.ScriptCommandFrame scFrame = null;
			ExtendedBootFrame extFrame = null;
			RaiseNotification("receiver thread started");
			while(true)
			{
				byte[] theMSG;
				// Drains every queued chunk in arrival order until Deqeue yields null, so a frame
				// split across serial events is joined before parsing.
				do
				{
					theMSG = (byte[])MSGs.Deqeue();
					if (theMSG != null)
					{
						lock(recArray)
						{
							recArray.AddRange(theMSG);
						}
					}
				} while(theMSG!=null);

				if(recArray.Count == 0)
				{
					Thread.Sleep(10);
					continue;
				}

				switch (recMode)
				{
					case receiverMode.NormalOperation:
					lock(recArray)
					{
						// The parser works on the shared list under the lock; tFrame is filled by
						// reference when a frame is detected.
						res = msgParser.ParseBootFrame(recArray, ref tFrame);
					}
					if (res == (int)Mboot.ParserCodes.FRAMECODE_DETECT_OK)
					{
						RaiseNotification("T-frame detected");
						if (TransferFrameReceived != null)
							TransferFrameReceived(this, tFrame);

						// Status frames end processing here; the continue also skips the 20 ms
						// sleep, so the next frame is checked at once.
						if (tFrame.Type == 0xE0)
						{
							RaiseNotification("status T-frame received");
							continue;
						}

						// The payload's first byte selects the sub-frame format: 0x01 short, 0x02
						// extended, anything else reported as an unknown frame.
						fType = msgParser.GetFirstByte(tFrame.Payload);
						switch (fType)
						{
							case 0x01:
							res = msgParser.ParseShortBootFrame(tFrame.Payload, ref shortFrame);
							break;
							case 0x02:
							res = msgParser.ParseExtendedBootFrame(tFrame.Payload, ref extFrame);
							break;
							default:
							RaiseNotification("Received unknown frame type!");
							res=(int)Mboot.ParserCodes.FRAMECODE_UNKNOWN_FRAME;
							break;
						}
						if (res == (int)Mboot.ParserCodes.FRAMECODE_OK)
						{
							if (fType == 0x01)
							{
								RaiseNotification("script command frame received");
								// res is replaced by the conversion result, so a failed conversion
								// also reaches ErrorReceived below.
								res = msgParser.FillCommandFrame(shortFrame, ref scFrame);
								if (res == (int)Mboot.ParserCodes.FRAMECODE_OK)
								{
									RaiseNotification("Valid Mboot frame received");
									if (ScriptCommandFrameReceived != null)
										ScriptCommandFrameReceived(this, tFrame.Flags, tFrame.Type, scFrame);
								}
								else
								{
									RaiseNotification(String.Concat("Invalid script command frame: ", ((Mboot.ParserCodes)res).ToString()));
								}
							}
							else if (fType == 0x02)
							{
								RaiseNotification("extended frame received");
								if (res == (int)Mboot.ParserCodes.FRAMECODE_OK && ScriptFrameReceived != null)
									ScriptFrameReceived(this, tFrame.Flags, tFrame.Type, extFrame);
							}
						}
						// One error event covers unknown types and failed sub-frame parsing or
						// conversion.
						if (res != (int)Mboot.ParserCodes.FRAMECODE_OK && ErrorReceived != null)
							ErrorReceived(this, res);
					}
					else if (res != 0 && ErrorReceived != null)
					{
						ErrorReceived(this, res);
					}
					break;
					case receiverMode.ResetAndHandshake:
					BootLoaderProtocol.receivedType ret = BootLoaderProtocol.receivedType.RT_NOTHING;
					lock(recArray)
					{
						// In handshake mode the bytes are only classified; any result other than
						// RT_NOTHING is stored for RunSession to act on.
						ret = msgParser.DetectReceivedType(recArray);
					}
					if (ret != BootLoaderProtocol.receivedType.RT_NOTHING)
					{
						rT = ret;
						RaiseNotification(String.Concat("receive state changed, 'nonScript receiver thread' CONTINUES!\n\n", ret.ToString(), "\n"));
					}
					break;	
				}
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Sender thread loop: takes at most one queued packet per pass and then sleeps 25 ms, so
		/// queued packets go out no faster than about 40 per second.
		/// </summary>
		private void sendMSGs() {
			Packet tFrame = null;
			while(true){
				tFrame = (Packet)tFrameMSGs.Deqeue();
				if(tFrame != null)
				{
					IByteSource frame = new RawPayload(tFrame.Serialize());
					serialPort.Write(frame);
					logTXData(frame);
				}
				Thread.Sleep(25);
			}
		}

		/// <summary>
		/// Writes at once on the caller's thread, bypassing the outbound queue and its pacing; used
		/// for sync, reset and handshake bytes.
		/// </summary>
		void writeFrame(byte[] data)
		{
			IByteSource frame = new RawPayload(data);
			serialPort.Write(frame);
			logTXData(frame);
		}
		
		/// <summary>
		/// Called from the constructor's failure path and from Disconnect; threads still Unstarted
		/// are left alone.
		/// </summary>
		void cleanUP(){
			if (threadSubscribeMSGs != null){
				if (threadSubscribeMSGs.ThreadState != ThreadState.Unstarted){
					threadSubscribeMSGs.Abort();}}
			if (threadSendMSGs != null){
				if (threadSendMSGs.ThreadState != ThreadState.Unstarted) {
					threadSendMSGs.Abort();}}
		}

		/// <summary>
		/// Builds one line such as "TXLen=2;E0;00;" for the bytes E0 00: the length, then each byte
		/// as two uppercase hex digits followed by a semicolon.
		/// </summary>
		void logTXData(IByteSource frame)
		{
			if (_writeRXLog)
			{
				if (frame != null)
				{
					byte[] TXData = frame.Data;
					string strBuf = String.Concat("TXLen=", TXData.Length, ";");
					for (int i = 0; i < TXData.Length; i += 1)
					{
						strBuf = String.Concat(strBuf, TXData[i].ToString("X2"), ";");
					}
					RaiseNotification(strBuf);
				}
			}
		}

		/// <summary>
		/// Same format as logTXData with an RXLen prefix; called for every non-empty chunk read
		/// from the port.
		/// </summary>
		void logRXData(byte[] RXData)
		{
			if (_writeRXLog)
			{
				if (RXData != null)
				{
					string strBuf = String.Concat("RXLen=", RXData.Length, ";");
					for (int i = 0; i < RXData.Length; i += 1)
					{
						strBuf = String.Concat(strBuf, RXData[i].ToString("X2"), ";");
					}
					RaiseNotification(strBuf);
				}
			}
		}

		/// <summary>
		/// Every message gets the "mboot: " prefix before it reaches Notified subscribers.
		/// </summary>
		protected void RaiseNotification(string msg)
		{
			if (Notified != null)
			{
				Notified(this, String.Concat("mboot: ", msg));
			}
		}

		/// <summary>
		/// More than 16 queued inbound chunks, or more than 16 buffered bytes, are discarded before
		/// queuing; for example, a buffer of 17 bytes is cleared. frameID restarts at zero, and the
		/// packet waits for the sender thread.
		/// </summary>
		public void EnqueueFrame(Packet frame) {
			if (MSGs.Count > 16)
			{
				MSGs.clearQue();
				RaiseNotification("Partitial order of device msgs detected (wrong bank?), clearing EventQeue...");
			}
			if (recArray.Count > 16)
			{
				lock(recArray)
				{
					recArray.Clear();
				}
				RaiseNotification("Partitial order of device T-frames msgs detected, clearing EventQeue...");
			}
			frameID = 0;
			tFrameMSGs.Enqeue(frame);
		}

		public void Disconnect()
		{
			cleanUP();
			if (serialPort != null)
			{
				serialPort.Close();
			}
		}

		/// <summary>
		/// Treats value as a baud rate for RS232 ports; other port types ignore it. A non-numeric
		/// value or any settings error is rethrown with a "sendScript()@" prefix.
		/// </summary>
		public void SendCommand(string value)
		{
			try
			{
				int baudRate = 0;
				if (!int.TryParse(value, out baudRate))
					throw new Exception("Value in sNum too big.");
				if (serialPort.GetPortType().ToString() == "RS232")
				{
					DataFrame settings = (DataFrame)serialPort.GetSettings();
					settings.BaudRate = baudRate;
					serialPort.SetSettings(settings);
				}
			}
			catch (Exception e)
			{
				throw new Exception(String.Concat("sendScript()@", e.Message));
			}
		}

		/// <summary>
		/// Writes the fixed AM or PM handshake frame directly to the port; any other mode string
		/// sends nothing.
		/// </summary>
		public void SendHandshake(string mode)
		{
			if (mode == "AM")
			{
				RaiseNotification("----> sending AM handshake");
				writeFrame(new byte[] { 0xE0, 0x09, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
				return;
			}
			if (mode == "PM")
			{
				RaiseNotification("----> sending PM handshake");
				writeFrame(new byte[] { 0xE2, 0x0D, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
			}
		}

		/// <summary>
		/// Returns true once the receiver reports RT_SYNC_OK, and false when the timer clock passes
		/// timeout; either way the receiver goes back to NormalOperation. PM mode sends its
		/// handshake once up front. AM mode waits for an AM reply and sends the reset request once,
		/// then sends the AM handshake on a PM reply.
		/// </summary>
		public bool RunSession(string mode, int timeout)
		{
			_writeRXLog = true;
			totalBytesRead = 0;
			rT = BootLoaderProtocol.receivedType.RT_NOTHING;
			recMode = receiverMode.ResetAndHandshake;
			RaiseNotification(String.Concat("----> receive state thread state: ", recMode.ToString()));
			RaiseNotification(String.Concat("----> now resetting and syncing, mode: ", mode));

			bool resetSent = false;
			if (mode == "PM")
			{
				SendHandshake(mode);
			}
			// The uint counter and int timeout compare as long, so a timeout of zero or less never
			// enters the loop and reports a timeout at once.
			while (totalBytesRead < timeout)
			{
				if (mode == "AM")
				{
					if (!resetSent && (rT == BootLoaderProtocol.receivedType.RT_AM || rT == BootLoaderProtocol.receivedType.RT_AM_NACK))
					{
						rT = BootLoaderProtocol.receivedType.RT_NOTHING;
						RaiseNotification("application mode detected");
						resetSent = true;
						RaiseNotification("----> sending reset request");
						writeFrame(new byte[] { 0xE0, 0x00 });
						Thread.Sleep(100);
						// Restarts the loop at once so the next reply is checked on the AM path
						// first.
						continue;
					}
					if (resetSent && (rT == BootLoaderProtocol.receivedType.RT_PM || rT == BootLoaderProtocol.receivedType.RT_PM_NACK))
					{
						rT = BootLoaderProtocol.receivedType.RT_NOTHING;
						RaiseNotification("programming mode detected, sending handshake");
						resetSent = false;
						SendHandshake(mode);
						continue;
					}
				}
				// A sync request goes out only while no reply is pending; after that rT stays
				// RT_SYNC_SENT until the receiver or the AM path changes it.
				if (rT == BootLoaderProtocol.receivedType.RT_NOTHING)
				{
					rT = BootLoaderProtocol.receivedType.RT_SYNC_SENT;
					RaiseNotification("no sync answer yet");
					RaiseNotification("----> sending sync request");
					writeFrame(new byte[] { 0x55, 0x55 });
				}
				else
				{
					if (rT == BootLoaderProtocol.receivedType.RT_SYNC_OK)
					{
						rT = BootLoaderProtocol.receivedType.RT_NOTHING;
						RaiseNotification("sync answer received");
						// Pause before the receiver switches back to frame parsing.
						Thread.Sleep(100);
						recMode = receiverMode.NormalOperation;
						RaiseNotification(String.Concat("----> receive state thread state: ", recMode.ToString()));
						return true;
					}
					Thread.Sleep(10);
				}
			}
			RaiseNotification("sync timed out");
			recMode = receiverMode.NormalOperation;
			RaiseNotification(String.Concat("----> receive state thread state: ", recMode.ToString()));
			return false;
		}

		public int GetStatus() {
			return 0;
		}

		public SerialPortAdapter Port {
			get {
				return serialPort;
			}
		}

		public Mboot.ScriptCommandFrame GetCommandFrame(string name)
		{
			// Lookups are delegated to the frame source created in the constructor.
			return sCG.GetFrame(name);
		}

		public Mboot.ScriptCommandFrame GetCommandFrame(ushort id)
		{
			return sCG.GetFrame(id);
		}

		private void serialPort_ErrorReceived(object sender, EventArgs e)
		{
			// Only serial error arguments are reported; other event arguments are ignored.
			if (e is SerialErrorReceivedEventArgs)
			{
				RaiseNotification(String.Concat("serial port error: ", ((SerialErrorReceivedEventArgs)e).EventType.ToString()));
			}
		}

		private void serialPort_DataReceived(object sender, EventArgs e)
		{
			// Each non-empty read becomes one chunk in the inbound queue; parsing happens later on
			// the receiver thread.
			byte[] data = serialPort.Read();
			if (data != null && data.Length > 0)
			{
				MSGs.Enqeue(data);
				logRXData(data);
			}
		}

		public bool IsEnabled {
			get {
				// Passes straight through to the parser's checksum validation flag.
				return msgParser.ChecksumValidation;
			}
			set {
				msgParser.ChecksumValidation = value;
			}
		}
	}
}
