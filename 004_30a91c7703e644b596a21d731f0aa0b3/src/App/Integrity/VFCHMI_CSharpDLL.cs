using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;

namespace App.Integrity
{
	/// <summary>
	/// Stream session on top of a transport: block transfer, handshakes and traffic counters.
	/// </summary>
	public class StreamSession : IStreamSession, IConnectionState
	{
		#region Definitions
		public delegate void DataEventHandler(object sender, PayloadEventArgs e);
		public delegate void PacketEventHandler(object sender, DecodeResult e);
		public delegate void DebugEventHandler(object sender, string debugInfo);

		public enum CounterKind : int
		{
			RawBytes = 0,
			Frames   = 1,
			Errors   = 2,
			Retries  = 3,
			Dropped  = 4,
			Acked    = 5,
			Timeouts = 6,
			Resent   = 7,
			Skipped  = 8,
			Pending  = 9,
			Flushed  = 10,
			Opened   = 11,
			Closed   = 12,
			Reset    = 13
		}

		private enum ReaderState : int
		{
			Idle    = 0,
			Reading = 1,
			Writing = 2,
			Control = 3
		}

		private enum PriorityLevel : int
		{
			Normal = 0,
			Fast   = 1,
			Slow   = 2
		}

		public event DataEventHandler   DataReceived;
		public event DataEventHandler   DataSent;
		public event PacketEventHandler PacketReceived;
		public event PacketEventHandler PacketSent;
		public event DebugEventHandler  DebugMessage;
		#endregion

		#region Data Members
		private uint						decoderSeed;
		private uint						maxPayloadSize;
		private uint						blockSize;
		private byte						blockCount;
		private uint						pendingCode;
		private bool						useChecksum;
		private int							controlTimeout;
		private ToggleState					state;
		private byte						resendCount;
		private int							transferResult;
		private bool						dataArrived;
		private bool						acknowledged;
		private int							emptyFrames;
		private ReaderState					readerState;
		private ReaderState					writerState;
		private int							mode;
		private int							lastResponse;
		private uint						idleTicks;
		private uint						controlTicks;
		private uint						keepAliveTicks;
		private uint						resendTicks;
		private uint						requestTicks;
		private int							lastSequence;
		private bool						sendHeaderOnce;
		private bool						handshakeActive;
		private bool						sendEnabled;
		private bool						noResend;
		private List<byte[]>				receivedBlocks;
		private List<byte>					receiveBuffer;
		private int							phase;
		private ITransport					transport;
		private Thread						receiveThread;
		private Thread						sendThread;
		private IntegrityChecker			integrityChecker;
		private PacketQueue					receiveQueue;
		private PacketQueue					sendQueue;
		private IPacket						receivedPacket;
		private IPacket						outgoingPacket;
		private DecodeResult				responseFrame;
		private DecodeResult				currentFrame;
		private StreamDecoder				decoder;
		private TimerCallback				timerCallback;
		private Timer						timer;
		private bool						skipNextPacket;
		private bool						sequenceSynced;
		private bool						isClosed;
		private uint[]						counters;
		#endregion

		#region Construction
		public StreamSession(ITransport transport)
		{
			decoderSeed     = (uint)Constants.Get(928);
			maxPayloadSize  = (uint)Constants.Get(932);
			blockSize       = (uint)Constants.Get(936);
			blockCount      = (byte)Constants.Get(940);
			useChecksum     = Constants.Get(944) != 0;
			controlTimeout  = Constants.Get(948);
			transferResult  = Constants.Get(952);
			handshakeActive = Constants.Get(956) != 0;
			sendEnabled     = Constants.Get(960) != 0;
			receivedBlocks  = new List<byte[]>();
			receiveBuffer   = new List<byte>();
			counters        = new uint[Constants.Get(964)];

			string transportName = transport.GetName().ToString();
			if (transportName == StringTable.Get(1303))
			{
				noResend = Constants.Get(968) != 0;
				mode     = Constants.Get(972);
			}
			else if (transportName == StringTable.Get(1338))
			{
				noResend = Constants.Get(976) != 0;
				mode     = Constants.Get(980);
				state    = (ToggleState)Constants.Get(984);
			}
			else
			{
				mode = Constants.Get(988);
			}

			this.transport   = transport;
			integrityChecker = new IntegrityChecker();
			decoder          = new StreamDecoder(decoderSeed);
			receivedPacket   = new PayloadContainer();
			outgoingPacket   = new PayloadContainer();
			receiveQueue     = new PacketQueue();
			sendQueue        = new PacketQueue();

			this.transport.DataAvailable += new EventHandler(OnTransportDataAvailable);
			this.transport.StateChanged  += new EventHandler(OnTransportStateChanged);
			this.transport.Open();

			receiveThread = new Thread(new ThreadStart(ReceiveLoop));
			receiveThread.Name = StringTable.Get(1365);
			sendThread = new Thread(new ThreadStart(SendLoop));
			sendThread.Name = StringTable.Get(1388);
			receiveThread.Start();
			sendThread.Start();

			timerCallback = new TimerCallback(OnTimerTick);
			timer = new Timer(timerCallback);
			timer.Change(Constants.Get(992), Constants.Get(996));
		}
		#endregion

		#region Local methods
		private int RunControl(int timeout)
		{
			controlTicks   = (uint)Constants.Get(68);
			skipNextPacket = Constants.Get(72) != 0;
			lastResponse   = Constants.Get(76);
			do
			{
				if (isClosed)
				{
					return Constants.Get(80);
				}
				if (controlTicks >= timeout)
				{
					return Constants.Get(84);
				}
				Thread.Sleep(Constants.Get(88));
			} while (lastResponse != Constants.Get(92) && lastResponse != Constants.Get(96) && useChecksum);

			if (lastResponse == Constants.Get(100) && useChecksum)
			{
				state = (ToggleState)Constants.Get(104);
				UseCompression = Constants.Get(108) != 0;
			}
			else if (lastResponse == Constants.Get(112) && useChecksum)
			{
				state = (ToggleState)Constants.Get(116);
				UseCompression = Constants.Get(120) != 0;
			}

			lastResponse    = Constants.Get(124);
			acknowledged    = Constants.Get(128) != 0;
			sendHeaderOnce  = Constants.Get(132) != 0;
			handshakeActive = Constants.Get(136) != 0;

			if ((int)state == 0)
			{
				if (DebugMessage != null)
				{
					DebugMessage(this, StringTable.Get(1));
				}
				SendControl(Constants.Get(140));
			}
			else if ((int)state == Constants.Get(144))
			{
				if (DebugMessage != null)
				{
					DebugMessage(this, StringTable.Get(56));
				}
				SendControl(Constants.Get(148));
			}

			do
			{
				if (controlTicks >= timeout)
				{
					handshakeActive = Constants.Get(152) != 0;
					return Constants.Get(156);
				}
				Thread.Sleep(Constants.Get(160));
				if (!useChecksum && lastResponse != 0)
				{
					break;
				}
			} while (!isClosed && !acknowledged);

			handshakeActive = Constants.Get(164) != 0;
			return Constants.Get(168);
		}

		private void OnTimerTick(object stateInfo)
		{
			controlTicks += (uint)Constants.Get(172);
			resendTicks  += (uint)Constants.Get(176);
			idleTicks    += (uint)Constants.Get(180);
			requestTicks += (uint)Constants.Get(184);

			if (phase == Constants.Get(188) || !useChecksum)
			{
				keepAliveTicks += (uint)Constants.Get(192);
				if (keepAliveTicks >= (uint)((int)(blockSize * blockCount) * Constants.Get(196)))
				{
					keepAliveTicks = (uint)Constants.Get(200);
					if ((int)state == 0)
					{
						SendControl(Constants.Get(204));
					}
					else if ((int)state == Constants.Get(208))
					{
						SendControl(Constants.Get(212));
					}
				}
				if (idleTicks >= (uint)((int)(blockSize * blockCount) * Constants.Get(216) + (int)blockSize))
				{
					if (!isClosed)
					{
						phase = Constants.Get(220);
					}
					sequenceSynced = Constants.Get(224) != 0;
				}
			}
		}

		private void SendLoop()
		{
			while (true)
			{
				if (phase == 0)
				{
					if (DebugMessage != null)
					{
						DebugMessage(this, StringTable.Get(113));
					}
					if (mode == Constants.Get(228))
					{
						writerState = (ReaderState)Constants.Get(232);
						if (DebugMessage != null)
						{
							DebugMessage(this, StringTable.Get(190));
						}
					}
					else
					{
						lastResponse = Constants.Get(236);
						if (mode == Constants.Get(240))
						{
							if (DebugMessage != null)
							{
								DebugMessage(this, StringTable.Get(235));
							}
						}
						else if (mode == 0 && DebugMessage != null)
						{
							DebugMessage(this, StringTable.Get(324));
						}
						while (lastResponse == 0 && !isClosed)
						{
							Thread.Sleep(Constants.Get(244));
						}
						if (DebugMessage != null)
						{
							DebugMessage(this, StringTable.Get(415));
						}
						phase = Constants.Get(248);
					}
				}

				switch (writerState)
				{
					case ReaderState.Writing:
					{
						currentFrame = (DecodeResult)sendQueue.Output.Dequeue();
						if (currentFrame == null)
						{
							sendQueue.Swap();
							Thread.Sleep(Constants.Get(252));
							continue;
						}
						ArrayList blocks = decoder.Split(currentFrame);
						foreach (object block in blocks)
						{
							outgoingPacket.Payload = (byte[])block;
							counters[Constants.Get(256)] += (uint)outgoingPacket.Payload.Length;
							counters[Constants.Get(260)] += (uint)Constants.Get(264);
							acknowledged = Constants.Get(268) != 0;
							transport.Write(outgoingPacket);
							int format = decoder.DetectFormat(outgoingPacket.Payload);
							if (DataSent != null)
							{
								PayloadEventArgs args = new PayloadEventArgs();
								args.Data   = outgoingPacket.Payload;
								args.Offset = format;
								args.Length = Constants.Get(272);
								DataSent(this, args);
							}
							if (handshakeActive && !noResend)
							{
								resendTicks  = (uint)Constants.Get(276);
								resendCount  = (byte)Constants.Get(280);
								lastResponse = Constants.Get(284);
								while (!acknowledged)
								{
									if (lastResponse == Constants.Get(288) || resendTicks >= blockSize)
									{
										if (resendCount >= blockCount)
										{
											transferResult = Constants.Get(292);
											break;
										}
										lastResponse = Constants.Get(296);
										counters[Constants.Get(300)] += (uint)Constants.Get(304);
										counters[Constants.Get(308)] += (uint)outgoingPacket.Payload.Length;
										transport.Write(outgoingPacket);
										if (DataSent != null)
										{
											PayloadEventArgs resendArgs = new PayloadEventArgs();
											resendArgs.Data   = outgoingPacket.Payload;
											resendArgs.Offset = format;
											resendArgs.Length = Constants.Get(312);
											DataSent(this, resendArgs);
										}
										resendCount = (byte)(resendCount + Constants.Get(316));
										resendTicks = (uint)Constants.Get(320);
									}
									Thread.Sleep(Constants.Get(324));
								}
							}
						}
						continue;
					}
					case ReaderState.Control:
						if (RunControl(controlTimeout) != Constants.Get(328))
						{
							continue;
						}
						if (DebugMessage != null)
						{
							DebugMessage(this, StringTable.Get(470));
						}
						Thread.Sleep(Constants.Get(332));
						phase = Constants.Get(336);
						writerState = (ReaderState)Constants.Get(340);
						continue;
					case ReaderState.Idle:
						if (phase == Constants.Get(344))
						{
							writerState = (ReaderState)Constants.Get(348);
							continue;
						}
						Thread.Sleep(Constants.Get(352));
						continue;
				}
				Thread.Sleep(Constants.Get(356));
			}
		}

		private void ReceiveLoop()
		{
			int format;
			int result = Constants.Get(360);
			byte[] payload = null;
			while (true)
			{
				if (dataArrived)
				{
					readerState = (ReaderState)Constants.Get(364);
				}
				switch (readerState)
				{
					case ReaderState.Reading:
						do
						{
							receivedPacket = (IPacket)receiveQueue.Output.Dequeue();
							if (receivedPacket == null)
							{
								receiveQueue.Swap();
								receivedPacket = (IPacket)receiveQueue.Output.Dequeue();
							}
							if (receivedPacket != null && receivedPacket.Payload.Length != 0)
							{
								byte[] bytes = receivedPacket.Payload;
								for (int index = Constants.Get(368); index < bytes.Length; index += Constants.Get(372))
								{
									receiveBuffer.Add(bytes[index]);
								}
							}
						} while (receivedPacket != null);

						if (receiveBuffer.Count == 0)
						{
							Thread.Sleep(Constants.Get(376));
							continue;
						}
						payload = null;
						result = decoder.ReadPayload(receiveBuffer, ref payload);
						if (result == Constants.Get(380))
						{
							format = decoder.DetectFormat(payload);
							HandleFrame(payload, format);
						}
						else if (result == Constants.Get(384))
						{
							HandleFrame(null, Constants.Get(388));
						}
						Thread.Sleep(Constants.Get(392));
						continue;
					case ReaderState.Idle:
						Thread.Sleep(Constants.Get(396));
						continue;
				}
				Thread.Sleep(Constants.Get(400));
			}
		}

		private bool CheckSequence(ref byte[] frame, int code)
		{
			bool inSequence = Constants.Get(404) != 0;
			if (!UseCompression)
			{
				return Constants.Get(408) != 0;
			}
			if ((int)state != 0)
			{
				lastSequence = frame[Constants.Get(412)] & Constants.Get(416);
				return Constants.Get(420) != 0;
			}
			if (code == Constants.Get(424))
			{
				lastSequence = frame[Constants.Get(428)] & Constants.Get(432);
				return Constants.Get(436) != 0;
			}
			if (!sequenceSynced)
			{
				sequenceSynced = Constants.Get(440) != 0;
				lastSequence = frame[Constants.Get(444)] & Constants.Get(448);
				return Constants.Get(452) != 0;
			}
			if ((frame[Constants.Get(456)] & Constants.Get(460)) == 0)
			{
				if (lastSequence == Constants.Get(464))
				{
					inSequence = Constants.Get(468) != 0;
				}
				else
				{
					inSequence = Constants.Get(472) != 0;
				}
			}
			else if ((frame[Constants.Get(476)] & Constants.Get(480)) - Constants.Get(484) == lastSequence)
			{
				inSequence = Constants.Get(488) != 0;
			}
			else
			{
				inSequence = Constants.Get(492) != 0;
			}
			lastSequence = frame[Constants.Get(496)] & Constants.Get(500);
			if (!inSequence)
			{
				counters[Constants.Get(504)] += (uint)Constants.Get(508);
			}
			return inSequence;
		}

		private void OnTransportStateChanged(object sender, EventArgs e)
		{
		}

		private void OnTransportDataAvailable(object sender, EventArgs e)
		{
			IPacket packet = new PayloadContainer();
			if (packet != null)
			{
				packet.Payload = transport.Read();
				string debugInfo = string.Concat(StringTable.Get(515), (object)packet.Payload.Length, StringTable.Get(546));
				byte[] bytes = packet.Payload;
				for (int index = Constants.Get(516); index < bytes.Length; index += Constants.Get(520))
				{
					byte value = bytes[index];
					debugInfo = string.Concat(debugInfo, StringTable.Get(553), value.ToString(StringTable.Get(556)));
				}
				if (DebugMessage != null)
				{
					DebugMessage(this, debugInfo);
				}
				if (!skipNextPacket)
				{
					receiveQueue.Input.Enqueue(packet);
				}
				else
				{
					skipNextPacket = Constants.Get(524) != 0;
				}
				dataArrived = Constants.Get(528) != 0;
			}
		}

		private void HandleFrame(byte[] payload, int code)
		{
			lastResponse = code;
			if (DataReceived != null)
			{
				if ((int)writerState != Constants.Get(532))
				{
					PayloadEventArgs args = new PayloadEventArgs();
					args.Data   = payload;
					args.Offset = code;
					args.Length = Constants.Get(536);
					DataReceived(this, args);
				}
			}
			if (code != 0)
			{
				idleTicks      = (uint)Constants.Get(540);
				keepAliveTicks = (uint)Constants.Get(544);
				counters[Constants.Get(548)] += (uint)payload.Length;
			}
			switch (code)
			{
				case 1:
					counters[Constants.Get(552)] += (uint)Constants.Get(556);
					acknowledged = Constants.Get(560) != 0;
					return;
				case 2:
					counters[Constants.Get(564)] += (uint)Constants.Get(568);
					return;
				case 5:
					if (integrityChecker.VerifyPayload(payload))
					{
						SendControl(Constants.Get(572));
						if (CheckSequence(ref payload, code))
						{
							receivedBlocks.Add(payload);
							counters[Constants.Get(576)] += (uint)Constants.Get(580);
							return;
						}
					}
					else
					{
						SendControl(Constants.Get(584));
						return;
					}
					break;
				case 6:
					if (integrityChecker.VerifyPayload(payload))
					{
						SendControl(Constants.Get(588));
						if (CheckSequence(ref payload, code))
						{
							receivedBlocks.Add(payload);
							responseFrame = decoder.Assemble(receivedBlocks);
							counters[Constants.Get(592)] += (uint)Constants.Get(596);
							if (responseFrame != null)
							{
								counters[Constants.Get(600)] += (uint)Constants.Get(604);
								if (PacketReceived != null)
								{
									PacketReceived(this, responseFrame);
									return;
								}
							}
							else if (DebugMessage != null)
							{
								DebugMessage(this, StringTable.Get(561));
								return;
							}
						}
					}
					else
					{
						SendControl(Constants.Get(608));
						return;
					}
					break;
				case 3:
					CheckSequence(ref payload, code);
					counters[Constants.Get(612)] += (uint)Constants.Get(616);
					SendControl(Constants.Get(620));
					return;
				case 4:
					CheckSequence(ref payload, code);
					counters[Constants.Get(624)] += (uint)Constants.Get(628);
					SendControl(Constants.Get(632));
					return;
				case 0:
					emptyFrames += Constants.Get(636);
					if ((int)writerState != Constants.Get(640))
					{
						SendControl(Constants.Get(644));
						return;
					}
					break;
				default:
					throw new Exception(StringTable.Get(662));
			}
		}

		private void SendControl(int kind)
		{
			IPacket packet = new PayloadContainer();
			switch (kind - Constants.Get(648))
			{
				case 2:
					if (sendEnabled)
					{
						packet.Payload = decoder.BuildPacket();
						counters[Constants.Get(652)] += (uint)packet.Payload.Length;
						transport.Write(packet);
					}
					break;
				case 3:
					if (sendEnabled)
					{
						packet.Payload = decoder.BuildShortPacket();
						counters[Constants.Get(656)] += (uint)packet.Payload.Length;
						transport.Write(packet);
					}
					break;
				case 0:
					if (handshakeActive)
					{
						counters[Constants.Get(660)] += (uint)Constants.Get(664);
						packet.Payload = decoder.CreateHeader();
						counters[Constants.Get(668)] += (uint)packet.Payload.Length;
						transport.Write(packet);
					}
					else if (sendHeaderOnce)
					{
						sendHeaderOnce = Constants.Get(672) != 0;
						counters[Constants.Get(676)] += (uint)Constants.Get(680);
						packet.Payload = decoder.CreateHeader();
						counters[Constants.Get(684)] += (uint)packet.Payload.Length;
						transport.Write(packet);
					}
					break;
				case 1:
					if (handshakeActive)
					{
						counters[Constants.Get(688)] += (uint)Constants.Get(692);
						packet.Payload = decoder.CreateTrailer();
						counters[Constants.Get(696)] += (uint)packet.Payload.Length;
						transport.Write(packet);
					}
					break;
				default:
					throw new Exception(StringTable.Get(662));
			}
			if (DataSent != null && (int)writerState != Constants.Get(700))
			{
				PayloadEventArgs args = new PayloadEventArgs();
				args.Data   = packet.Payload;
				args.Offset = kind;
				args.Length = Constants.Get(704);
				DataSent(this, args);
			}
		}

		private int Request(DecodeResult request, out DecodeResult response, int timeout)
		{
			lock (this)
			{
				request.Flags = (byte)Constants.Get(736);
				requestTicks  = (uint)Constants.Get(740);
				response      = null;
				responseFrame = null;
				int result = ValidateFrame(request);
				if (result != Constants.Get(744))
				{
					return result;
				}
				transferResult = Constants.Get(748);
				while (responseFrame == null || request.Id != responseFrame.Id)
				{
					if (requestTicks >= timeout || timer == null)
					{
						return Constants.Get(752);
					}
					if (transferResult != Constants.Get(756))
					{
						return transferResult;
					}
					Thread.Sleep(Constants.Get(760));
				}
				response = responseFrame;
				return Constants.Get(764);
			}
		}

		private int Query(DecodeResult request, out DecodeResult response, int timeout)
		{
			lock (this)
			{
				request.Flags = (byte)Constants.Get(768);
				requestTicks  = (uint)Constants.Get(772);
				response      = null;
				responseFrame = null;
				int result = ValidateFrame(request);
				if (result != Constants.Get(776))
				{
					return result;
				}
				transferResult = Constants.Get(780);
				while (responseFrame == null)
				{
					if (requestTicks >= timeout || timer == null)
					{
						return Constants.Get(784);
					}
					if (transferResult != Constants.Get(788))
					{
						return transferResult;
					}
					Thread.Sleep(Constants.Get(792));
				}
				response = responseFrame;
				return Constants.Get(796);
			}
		}

		private int Post(DecodeResult request)
		{
			lock (this)
			{
				request.Flags = (byte)Constants.Get(800);
				return ValidateFrame(request);
			}
		}

		private void AddStatsRow(DataTable table, string name, uint value)
		{
			DataRow row = table.NewRow();
			row[StringTable.Get(734)] = name;
			row[StringTable.Get(743)] = (object)value;
			table.Rows.Add(row);
		}
		#endregion

		#region Public methods
		public void Shutdown()
		{
			if ((int)receiveThread.ThreadState != Constants.Get(60))
			{
				receiveThread.Abort();
			}
			if ((int)sendThread.ThreadState != Constants.Get(64))
			{
				sendThread.Abort();
			}
			transport.Close();
			if (timer != null)
			{
				timer.Dispose();
				timer = null;
			}
		}

		public int ValidateFrame(DecodeResult frame)
		{
			if (frame.Payload.Length < Constants.Get(708) || frame.Payload.Length > maxPayloadSize)
			{
				return Constants.Get(712);
			}
			counters[Constants.Get(716)] += (uint)Constants.Get(720);
			if (phase == Constants.Get(724))
			{
				if (pendingCode != 0u)
				{
					Thread.Sleep((int)pendingCode);
				}
				sendQueue.Input.Enqueue(frame);
				if (PacketSent != null)
				{
					PacketSent(this, frame);
				}
				return Constants.Get(728);
			}
			return Constants.Get(732);
		}

		public int Request(int id, byte[] data, out byte[] response, int timeout)
		{
			DecodeResult reply;
			DecodeResult request = new DecodeResult();
			_ = data[Constants.Get(804)];
			request.Id      = (byte)id;
			request.Payload = data;
			int result = Request(request, out reply, timeout);
			if (result != Constants.Get(808))
			{
				response = null;
				return result;
			}
			response = reply.Payload;
			return result;
		}

		public int Query(int id, byte[] data, out byte[] response, int timeout)
		{
			DecodeResult reply;
			DecodeResult request = new DecodeResult();
			_ = data[Constants.Get(812)];
			request.Id      = (byte)id;
			request.Payload = data;
			int result = Query(request, out reply, timeout);
			if (result != Constants.Get(816))
			{
				response = null;
				return result;
			}
			response = reply.Payload;
			return result;
		}

		public int Request(int id, PayloadBuffer data, PayloadBuffer response, int timeout)
		{
			DecodeResult request = new DecodeResult();
			request.Id      = (byte)id;
			request.Payload = data.Payload;
			DecodeResult reply;
			int result = Request(request, out reply, timeout);
			if (response != null)
			{
				if (reply != null)
				{
					response.Payload = reply.Payload;
				}
			}
			return result;
		}

		public int Query(int id, PayloadBuffer data, PayloadBuffer response, int timeout)
		{
			DecodeResult request = new DecodeResult();
			request.Id      = (byte)id;
			request.Payload = data.Payload;
			DecodeResult reply;
			int result = Query(request, out reply, timeout);
			if (response != null)
			{
				if (reply != null)
				{
					response.Payload = reply.Payload;
				}
			}
			return result;
		}

		public int Post(int id, PayloadBuffer data)
		{
			DecodeResult request = new DecodeResult();
			request.Id      = (byte)id;
			request.Payload = data.Payload;
			return Post(request);
		}

		public uint GetCounter(CounterKind kind)
		{
			return counters[(int)kind];
		}

		public DataTable BuildStatsTable()
		{
			DataTable table = new DataTable();
			table.TableName = StringTable.Get(717);
			table.Columns.Add(StringTable.Get(734));
			table.Columns.Add(StringTable.Get(743));

			AddStatsRow(table, StringTable.Get(754),  counters[Constants.Get(820)]);
			AddStatsRow(table, StringTable.Get(795),  counters[Constants.Get(824)]);
			AddStatsRow(table, StringTable.Get(830),  counters[Constants.Get(828)]);
			AddStatsRow(table, StringTable.Get(867),  counters[Constants.Get(832)]);
			AddStatsRow(table, StringTable.Get(898),  counters[Constants.Get(836)]);
			AddStatsRow(table, StringTable.Get(917),  counters[Constants.Get(840)]);
			AddStatsRow(table, StringTable.Get(944),  counters[Constants.Get(844)]);
			AddStatsRow(table, StringTable.Get(963),  counters[Constants.Get(848)]);
			AddStatsRow(table, StringTable.Get(990),  counters[Constants.Get(852)]);
			AddStatsRow(table, StringTable.Get(1055), counters[Constants.Get(856)]);
			AddStatsRow(table, StringTable.Get(1120), counters[Constants.Get(860)]);
			AddStatsRow(table, StringTable.Get(1147), counters[Constants.Get(864)]);
			AddStatsRow(table, StringTable.Get(1186), counters[Constants.Get(868)]);
			AddStatsRow(table, StringTable.Get(1221), counters[Constants.Get(872)]);
			return table;
		}

		public void SetCounter(CounterKind kind)
		{
			counters[(int)kind] = (uint)Constants.Get(876);
		}

		public void ResetCounters()
		{
			for (int index = Constants.Get(880); index < counters.Length; index += Constants.Get(888))
			{
				counters[index] = (uint)Constants.Get(884);
			}
		}

		public int GetPhase()
		{
			return phase;
		}
		#endregion

		#region Properties
		public uint MaxPayloadSize
		{
			get
			{
				return maxPayloadSize;
			}
			set
			{
				if (maxPayloadSize < (uint)Constants.Get(892))
				{
					maxPayloadSize = (uint)Constants.Get(896);
					return;
				}
				maxPayloadSize = value;
			}
		}

		public uint BufferLimit
		{
			get
			{
				return decoder.Seed;
			}
			set
			{
				if (decoder.Seed < (uint)Constants.Get(900))
				{
					decoder.Seed = (uint)Constants.Get(904);
					return;
				}
				decoder.Seed = value;
			}
		}

		public uint BlockSize
		{
			get
			{
				return blockSize;
			}
			set
			{
				blockSize = value;
			}
		}

		public uint PendingCode
		{
			get
			{
				return pendingCode;
			}
			set
			{
				pendingCode = value;
			}
		}

		public byte BlockCount
		{
			get
			{
				return blockCount;
			}
			set
			{
				blockCount = value;
			}
		}

		public ITransport Transport
		{
			get
			{
				return transport;
			}
		}

		public bool UseCompression
		{
			get
			{
				return decoder.Enabled;
			}
			set
			{
				decoder.Enabled = value;
			}
		}

		public ToggleState State
		{
			get
			{
				return state;
			}
			set
			{
				if ((int)value == 0)
				{
					UseCompression = Constants.Get(908) != 0;
				}
				else if ((int)value == Constants.Get(912))
				{
					UseCompression = Constants.Get(916) != 0;
				}
				state = value;
			}
		}

		public bool UseChecksum
		{
			get
			{
				return useChecksum;
			}
			set
			{
				useChecksum = value;
			}
		}

		public bool IsClosed
		{
			get
			{
				return isClosed;
			}
			set
			{
				isClosed = value;
				if (isClosed)
				{
					phase = Constants.Get(920);
					if (DebugMessage != null)
					{
						DebugMessage(this, StringTable.Get(1250));
					}
				}
				sendEnabled = (isClosed ? 1 : 0) == Constants.Get(924);
			}
		}
		#endregion
	}
}
