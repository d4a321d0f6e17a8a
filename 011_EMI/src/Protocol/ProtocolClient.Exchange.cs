/*
 * Runs four request/reply exchanges with a remote server: a 16-bit word read, two block reads and
 * a text exchange. Each method holds a lock on the client for the whole exchange and first checks
 * IsTransportReady. It then builds a request of the ServerId byte followed by big-endian 16-bit
 * fields, plus an index, a count or a 32-byte text field, and passes it to transport.Transmit with
 * an expected response length and the shared timeout. The reply is accepted only if
 * CheckReturnCode passes and the buffer is long enough, with the block and text methods also
 * checking the status byte at offset 4 through ValidateStatus. On any failure the method returns
 * false and leaves the ref value unchanged.
 */
using System.Collections.Generic;
using System.Text;

namespace Protocol
{
	public partial class ProtocolClient
	{
		public bool TryReadWord(int commandId, int subId,
			int sequence, ref int value)
		{
			// Locking the instance keeps a concurrent call on the same client from interleaving
			// its request and reply with this one on the shared transport.
			lock (this)
			{
				if (!IsTransportReady())
				{
					return false;
				}

				ByteBlock outBufferClass = new ByteBlock();
				ByteBlock inBufferClass = new ByteBlock();

				//Construct the Information Packet
				List<byte> packetBytes =new List<byte>();

				// This length goes to Transmit with the timeout, and 6 covers the value bytes read
				// later at offsets 4 and 5.
				int responseLength = 6;

				//TempControlServer
				packetBytes.Add((byte)ServerId);

				//CommandID
				packetBytes.Add((byte)(commandId >> 8));
				// Each 16-bit field is sent high byte first, and the byte cast keeps only the low
				// 8 bits, so commandId 0x1234 goes out as 0x12, 0x34 and any bits above 16 are
				// dropped.
				packetBytes.Add((byte)commandId);

				//SubID
				packetBytes.Add((byte)(subId >> 8));
				packetBytes.Add((byte)subId);

				//Sequence #
				packetBytes.Add((byte)(sequence >> 8));
				packetBytes.Add((byte)sequence);

				// The word request is 7 bytes: the server id plus three 2-byte fields.
				byte[] outDataArray = new byte[packetBytes.Count];

				int i = (int)0;
				while (i < packetBytes.Count)
				{
					outDataArray[i] = packetBytes[i];
					i = i + 1;
				}

				outBufferClass.Buffer = (byte[])outDataArray;

				int result = transport.Transmit(responseLength, outBufferClass, inBufferClass, timeout); //Transmit!
				if (!CheckReturnCode(result))
				{
					//Error
					return false;
				}

				// Only the length is checked here, because this reply is not run through
				// ValidateStatus.
				if (inBufferClass.Buffer.Length < 6)
				{
					//Error
					return false;
				}

				// The value is read big-endian, so reply bytes 0x01, 0x2C at offsets 4 and 5 give
				// 300.
				value = (int)(((int) inBufferClass.Buffer[4] << 8) + inBufferClass.Buffer[5]);
				return true;
			}
		}

		public bool TryReadBlock(int commandId, int subId,
			int sequence, int index, ref byte[] value)
		{
			lock (this)
			{
				if (!IsTransportReady())
				{
					return false;
				}

				ByteBlock outBufferClass = new ByteBlock();
				ByteBlock inBufferClass = new ByteBlock();

				//Construct the Information Packet
				List<byte> packetBytes =new List<byte>();

				int responseLength = 4;

				//TempControlServer
				packetBytes.Add((byte)ServerId);

				//CommandID
				packetBytes.Add((byte)(commandId >> 8));
				packetBytes.Add((byte)commandId);

				//SubID
				packetBytes.Add((byte)(subId >> 8));
				packetBytes.Add((byte)subId);

				//Sequence #
				packetBytes.Add((byte)(sequence >> 8));
				packetBytes.Add((byte)sequence);

				//Index #
				packetBytes.Add((byte)(index >> 8));
				// The index makes this request 9 bytes.
				packetBytes.Add((byte)index);


				byte[] outDataArray = new byte[packetBytes.Count];

				int i = (int)0;
				while (i < packetBytes.Count)
				{
					outDataArray[i] = packetBytes[i];
					i = i + 1;
				}

				outBufferClass.Buffer = (byte[])outDataArray;

				int result = transport.Transmit(responseLength, outBufferClass, inBufferClass, timeout); //Transmit!
				if (!CheckReturnCode(result))
				{
					//Error
					return false;
				}

				// The length test runs first, so byte 4 is only read once it exists.
				if (inBufferClass.Buffer.Length < 5 || !ValidateStatus(inBufferClass.Buffer[4]))
				{
					//comm error
					return false;
				}

				// The payload is every byte after the status byte, so a 5-byte reply gives an
				// empty array and a 12-byte reply gives 7 bytes.
				value = new byte[inBufferClass.Buffer.Length - 5];
				int j = (int)5;
				while (j < inBufferClass.Buffer.Length)
				{
					value[j - 5] = inBufferClass.Buffer[j];
					j = j + 1;
				}

				return true;
			}
		}

		public bool TryExchangeBlock(int commandId, int subId,
			int sequence, int startIndex, int count, ref byte[] value)
		{
			lock (this)
			{
				if (!IsTransportReady())
				{
					return false;
				}

				ByteBlock outBufferClass = new ByteBlock();
				ByteBlock inBufferClass = new ByteBlock();

				//Construct the Information Packet
				List<byte> packetBytes =new List<byte>();

				int responseLength = 4;

				//TempControlServer
				packetBytes.Add((byte)ServerId);

				//CommandID
				packetBytes.Add((byte)(commandId >> 8));
				packetBytes.Add((byte)commandId);

				//SubID
				packetBytes.Add((byte)(subId >> 8));
				packetBytes.Add((byte)subId);

				//Sequence #
				packetBytes.Add((byte)(sequence >> 8));
				packetBytes.Add((byte)sequence);

				//Index #
				packetBytes.Add((byte)(startIndex >> 8));
				packetBytes.Add((byte)startIndex);

				//Count
				packetBytes.Add((byte)(count >> 8));
				// The count makes this request 11 bytes, but the size of the returned array comes
				// from the reply length, not from count.
				packetBytes.Add((byte)count);


				byte[] outDataArray = new byte[packetBytes.Count];

				int i = (int)0;
				while (i < packetBytes.Count)
				{
					outDataArray[i] = packetBytes[i];
					i = i + 1;
				}

				outBufferClass.Buffer = (byte[])outDataArray;

				int result = transport.Transmit(responseLength, outBufferClass, inBufferClass, timeout); //Transmit!
				if (!CheckReturnCode(result))
				{
					//Error
					return false;
				}

				if (inBufferClass.Buffer.Length < 5 || !ValidateStatus(inBufferClass.Buffer[4]))
				{
					//comm error
					return false;
				}

				value = new byte[inBufferClass.Buffer.Length - 5];
				int j = (int)5;
				while (j < inBufferClass.Buffer.Length)
				{
					value[j - 5] = inBufferClass.Buffer[j];
					j = j + 1;
				}

				return true;
			}
		}

		public bool TryExchangeText(int commandId, int subId,
			int sequence, int index, string text, ref string value)
		{
			lock (this)
			{
				if (!IsTransportReady())
				{
					return false;
				}

				ByteBlock outBufferClass = new ByteBlock();
				ByteBlock inBufferClass = new ByteBlock();

				//Construct the Information Packet
				List<byte> packetBytes =new List<byte>();

				int responseLength = 4 + 32; //header + str length

				//TempControlServer
				packetBytes.Add((byte)ServerId);

				//CommandID
				packetBytes.Add((byte)(commandId >> 8));
				packetBytes.Add((byte)commandId);

				//SubID
				packetBytes.Add((byte)(subId >> 8));
				packetBytes.Add((byte)subId);

				//Sequence #
				packetBytes.Add((byte)(sequence >> 8));
				packetBytes.Add((byte)sequence);

				//Index #
				packetBytes.Add((byte)(index >> 8));
				packetBytes.Add((byte)index);


				// The text field is always 32 bytes, so longer text is cut to its first 32
				// characters and each character keeps only its low 8 bits. The request totals 41
				// bytes, and text must not be null because text.Length is read.
				for (int i = 0; i < 32; i++)
				{
					if (i < text.Length)
					{
						packetBytes.Add((byte)text[i]);
					}
					else
					{
						packetBytes.Add((byte)0); //Pads with nulls
					}
				}



				byte[] outDataArray = new byte[packetBytes.Count];

				int j = (int)0;
				while (j < packetBytes.Count)
				{
					outDataArray[j] = packetBytes[j];
					j = j + 1;
				}

				outBufferClass.Buffer = (byte[])outDataArray;

				int result = transport.Transmit(responseLength, outBufferClass, inBufferClass, timeout); //Transmit!
				if (!CheckReturnCode(result))
				{
					//Error
					return false;
				}

				if (inBufferClass.Buffer.Length < 5 || !ValidateStatus(inBufferClass.Buffer[4]))
				{
					//comm error
					return false;
				}

				// Every byte after the status byte is decoded as ASCII, so any zero padding in the
				// reply stays in the string as '\0' characters.
				value = Encoding.ASCII.GetString(inBufferClass.Buffer, 5, inBufferClass.Buffer.Length - 5);

				return true;
			}
		}
	}
}
