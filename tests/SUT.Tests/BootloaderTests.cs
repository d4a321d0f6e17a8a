using System;
using App.Bootloader;
using Xunit;

namespace SUT.Tests
{
    public class BootloaderTests
    {
        [Fact]
        public void PacketSerializesHeaderPayloadAndChecksum()
        {
            Packet packet = new Packet(0x31, 0x02, new byte[] { 0x10, 0x20, 0x30 });

            // type, flags, length (high, low), payload, then the sum of all before it XOR 0xFF
            Assert.Equal("3102000310203069", Convert.ToHexString(packet.Serialize()));
            Assert.Equal(0x69, packet.Checksum);
        }
    }
}
