using System;
using System.Collections.Generic;
using System.Text;
using CommInterfaces;
using CommUtils;
using Xunit;

namespace SUT.Tests
{
    public class CommUtilsTests
    {
        [Theory]
        [InlineData(IECDataTypes.Int16, false, "FF38", "-200")]
        [InlineData(IECDataTypes.Int16, true, "38FF", "-200")]
        [InlineData(IECDataTypes.UDInt32, false, "00010000", "65536")]
        [InlineData(IECDataTypes.Real4, false, "3F800000", "1065353216")]
        [InlineData(IECDataTypes.String, false, "5641434F4E", "VACON")]
        [InlineData((IECDataTypes)805, false, "4142000000", "AB")]
        [InlineData(IECDataTypes.DateAndTime, false, "0000000000000102", "258")]
        [InlineData(IECDataTypes.Word16, false, "8001", "32769")]
        public void IecValueReadFromBytesIsWrittenBackToTheSameBytes(IECDataTypes type, bool littleEndian, string hex, string text)
        {
            IECTypeConverter converter = new IECTypeConverter(littleEndian);
            byte[] data = Convert.FromHexString(hex);
            string value = null;
            Assert.True(converter.TryReadValue(data, (int)type, ref value));
            Assert.Equal(text, value);
            Assert.Equal(hex, Convert.ToHexString(data));

            byte[] written = null;
            Assert.True(converter.TryWriteValue(value, (int)type, ref written));
            Assert.Equal(hex, Convert.ToHexString(written));
        }

        [Fact]
        public void ValueOutOfItsTypeIsRefused()
        {
            IECTypeConverter converter = new IECTypeConverter();
            byte[] data = null;
            Assert.False(converter.TryWriteValue("256", (int)IECDataTypes.USInt8, ref data));
            Assert.False(converter.TryWriteValue("-32769", (int)IECDataTypes.Int16, ref data));
            Assert.True(converter.TryWriteValue("-32768", (int)IECDataTypes.Int16, ref data));

            object result = null;
            string message;
            Assert.False(converter.TryReadObject((int)IECDataTypes.UInt16, "-1", ref result, out message));
            Assert.Equal("Negative value is not allowed.", message);
            Assert.False(converter.TryReadObject((int)IECDataTypes.DInt32, "1.5", ref result, out message));
            Assert.Equal("Decimals are not allowed.", message);
            Assert.True(converter.TryReadObject((int)IECDataTypes.UInt16, "65535", ref result, out message));
            Assert.Equal((ushort)65535, result);
            Assert.True(converter.TryReadObject((int)IECDataTypes.DWord32, "4294967295", ref result, out message));
            Assert.Equal(4294967295u, result);
        }

        [Fact]
        public void CrcOfKnownInput()
        {
            byte[] input = Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(new byte[] { 0xBB, 0x3D }, new CRC(CRC.CRCMode.CRC16).ComputeChecksumBytes(input, input.Length));
            Assert.Equal(new byte[] { 0x29, 0xB1 }, new CRC(CRC.CRCMode.CRC16_CCITT).ComputeChecksumBytes(input, input.Length));
        }

        [Fact]
        public void FormatRulesTurnAStructValueIntoText()
        {
            ConvPairTable states = new ConvPairTable(3, 4);
            states.AddPair(2, "Run", "0");
            ConvPairTables tables = new ConvPairTables();
            tables.AddConvPairTable(states);
            SpecialDataTypeFormatManager manager = new SpecialDataTypeFormatManager(tables);
            List<TypeMemberInfo> members = new List<TypeMemberInfo>
            {
                new TypeMemberInfo(0, (int)IECDataTypes.USInt8, 0, "State"),
                new TypeMemberInfo(1, (int)IECDataTypes.UInt16, 0, "Code")
            };
            SpecialDataTypeFormatInfo info = new SpecialDataTypeFormatInfo(1000, members, "Drive: %[M:1][C:3,4] / %[M:2][B:16][L:4,4][P:0]", manager);

            Assert.Equal(3, info.Size);
            Assert.Equal("Drive: Run / 012C", info.GetFormattedValue(new byte[] { 2, 0x01, 0x2C }, ""));
            SpecialDataTypeFormatInfo padFirst = new SpecialDataTypeFormatInfo(1001, members, "%[M:2][B:16][P:0][L:2,6]", manager);
            Assert.Equal("12C", padFirst.GetFormattedValue(new byte[] { 2, 0x01, 0x2C }, ""));
        }

        private class FakeLink : IDataLinkLayer
        {
            private byte[] m_incoming;
            public bool Open;
            public event EventHandler DataReceivedEvent;
            public event EventHandler ErrorReceivedEvent { add { } remove { } }
            public event ErrorEventDelegate ErrorInfoEvent { add { } remove { } }
            public void Receive(string hex)
            {
                m_incoming = Convert.FromHexString(hex);
                if (DataReceivedEvent != null) DataReceivedEvent(this, EventArgs.Empty);
            }
            public void OpenPort() { Open = true; }
            public void ClosePort() { Open = false; }
            public void Transmit(IMediaMessage message) { }
            public byte[] GetReceivedMessage() { return m_incoming; }
            public object GetSettings() { return null; }
            public void EditSettings(object settings) { }
            public Type GetCommType() { return typeof(FakeLink); }
        }

        [Fact]
        public void ProtocolDetectorTellsHmiFromMboot()
        {
            FakeLink hmiLink = new FakeLink();
            ProtocolDetector hmi = new ProtocolDetector(hmiLink);
            Protocol reported = Protocol.Unknown;
            hmi.ProtocolDetectedEvent += (sender, protocol) => reported = protocol;
            Assert.True(hmiLink.Open);
            hmiLink.Receive("FF10028400001003FB");
            Assert.Equal(Protocol.HMI, reported);
            Assert.False(hmiLink.Open);

            FakeLink mbootLink = new FakeLink();
            ProtocolDetector mboot = new ProtocolDetector(mbootLink);
            for (int i = 0; i < 3; i++)
                mbootLink.Receive("101600");
            Assert.Equal(Protocol.Unknown, mboot.DetectedProtocol);
            mbootLink.Receive("101600");
            Assert.Equal(Protocol.Mboot, mboot.DetectedProtocol);
        }
    }
}
