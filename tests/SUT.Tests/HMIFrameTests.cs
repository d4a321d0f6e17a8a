using System;
using System.Collections.Generic;
using System.Threading;
using CommInterfaces;
using HMI;
using Xunit;

namespace SUT.Tests
{
    public class HMIFrameTests
    {
        private static HMIMessage RoundTrip(HMIMessageService sender, HMIMessageService receiver, HMIMessage message)
        {
            List<byte> line = new List<byte>();
            foreach (byte[] frame in sender.ParseHMIMessageToFrames(message))
                line.AddRange(frame);
            List<byte[]> frames = new List<byte[]>();
            byte[] next = null;
            while (receiver.GetNextFrame(line, ref next) == (int)HMIFrameParserCodes.FrameComplete)
            {
                Assert.True(new App.ChecksumCalculator().TestChecksum(next));
                frames.Add(next);
            }
            Assert.Equal((int)HMIFrameTypes.LAST_BLOCK, receiver.GetHMIFrameType(frames[frames.Count - 1]));
            return receiver.ParseHMIFramesToMessage(frames);
        }

        [Fact]
        public void MessageWithDleByteReadsBackFromOneFrame()
        {
            HMIMessage message = new HMIMessage { Type = (byte)HMIMessageTypes.HMIMSG_ANSWER, Object = 101, DataField = new byte[] { 0x01, 0x10, 0x03, 0x10, 0x10, 0x02 } };
            HMIMessage back = RoundTrip(new HMIMessageService(512), new HMIMessageService(512), message);
            Assert.Equal(message.Type, back.Type);
            Assert.Equal(message.Object, back.Object);
            Assert.Equal(message.DataField, back.DataField);
        }

        [Fact]
        public void MessageOverManyBlocksReadsBack()
        {
            // 8-byte blocks: block number 16 is a DLE byte in the frame header
            byte[] data = new byte[150];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i * 7);
            HMIMessage message = new HMIMessage { Type = (byte)HMIMessageTypes.HMIMSG_WRITE_WITH_RESPONSE, Object = 0x10, DataField = data };
            HMIMessageService sender = new HMIMessageService(8);
            Assert.Equal(19, sender.ParseHMIMessageToFrames(message).Count);
            HMIMessage back = RoundTrip(new HMIMessageService(8), new HMIMessageService(8), message);
            Assert.Equal(message.Object, back.Object);
            Assert.Equal(data, back.DataField);
        }

        [Fact]
        public void NullNxFrameAloneIsComplete()
        {
            HMIMessageService service = new HMIMessageService(512);
            List<byte> line = new List<byte>(service.GenerateNullNXMessage());
            byte[] frame = null;
            Assert.Equal((int)HMIFrameParserCodes.FrameComplete, service.GetNextFrame(line, ref frame));
            Assert.Equal((int)HMIFrameTypes.NULL_NX, service.GetHMIFrameType(frame));
        }

        private class RecordingLink : IDataLinkLayer
        {
            public readonly List<byte[]> Sent = new List<byte[]>();
            private byte[] m_incoming;
            public event EventHandler DataReceivedEvent;
            public event EventHandler ErrorReceivedEvent { add { } remove { } }
            public event ErrorEventDelegate ErrorInfoEvent { add { } remove { } }
            public void Receive(byte[] data) { m_incoming = data; DataReceivedEvent(this, EventArgs.Empty); }
            public void OpenPort() { }
            public void ClosePort() { }
            public void Transmit(IMediaMessage message) { lock (Sent) Sent.Add(message.DataField); }
            public byte[] GetReceivedMessage() { return m_incoming; }
            public object GetSettings() { return null; }
            public void EditSettings(object settings) { }
            public Type GetCommType() { return GetType(); }
        }

        [Fact]
        public void FrameWithWrongChecksumIsRefusedWithNak()
        {
            RecordingLink link = new RecordingLink();
            HMIMain hmi = new HMIMain(link);
            try
            {
                byte[] frame = (byte[])new HMIMessageService(512).ParseHMIMessageToFrames(
                    new HMIMessage { Type = (byte)HMIMessageTypes.HMIMSG_ANSWER, Object = 10, DataField = new byte[] { 1, 2, 3 } })[0];
                frame[frame.Length - 1] ^= 0x55;
                link.Receive(frame);
                byte[] reply = null;
                for (int i = 0; i < 200 && reply == null; i++)
                {
                    Thread.Sleep(10);
                    lock (link.Sent) if (link.Sent.Count > 0) reply = link.Sent[0];
                }
                Assert.Equal(new byte[] { 0x10, 0x15 }, reply);
            }
            finally
            {
                hmi.Close();
            }
        }
    }
}
