using System.IO;
using System.IO.Compression;
using RendaNia;
using RendaNia.UIComponents;
using Xunit;

namespace SUT.Tests
{
    public class RendaNiaTests
    {
        [Fact]
        public void TempFileIsMadeAndCleanedUp()
        {
            string file = Path.GetTempFileName();
            TempFileManager.AddFile(file);
            Assert.True(File.Exists(file));
            TempFileManager.DeleteTempFiles();
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void CompareRowTellsMissingBeforeDifferentBeforeSame()
        {
            CompareRows rows = new CompareRows("different", "same", "missing");
            rows.ApplyTooltips(new CompareRow("a", "1", "2"));
            rows.ApplyTooltips(new CompareRow("b", "1", "1"));
            rows.ApplyTooltips(new CompareRow("c", "", "1"));
            rows.ApplyTooltips(new CompareRow("d", "1", "2", "own", "own", "own"));
            Assert.Equal(new[] { "different", "same", "missing", "own" }, new[] { rows[0].StateText, rows[1].StateText, rows[2].StateText, rows[3].StateText });
        }

        private static MemoryStream CompressedResource(byte[] content)
        {
            MemoryStream resource = new MemoryStream();
            resource.WriteByte(unchecked((byte)~0x08));
            resource.WriteByte(0);
            resource.WriteByte(0);
            using (DeflateStream deflate = new DeflateStream(resource, CompressionMode.Compress, true))
                deflate.Write(content, 0, content.Length);
            resource.Position = 0;
            return resource;
        }

        [Fact]
        public void ShorterResourceDecodedAfterLongerOneHoldsOnlyItsOwnBytes()
        {
            byte[] longer = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
            byte[] shorter = new byte[] { 9, 9, 9 };
            Assert.Equal(longer, App.ResourceDecoder.DecodeResource(0, CompressedResource(longer)));
            Assert.Equal(shorter, App.ResourceDecoder.DecodeResource(0, CompressedResource(shorter)));
        }
    }
}
