using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using RendaNia;
using RendaNia.SessionLogger;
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

        [Fact]
        public void SessionIsSavedAsZipAndOldestIsRemovedPastTheLimit()
        {
            string appData = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string sessions = Path.Combine(appData, "Sessions");
            Directory.CreateDirectory(appData);
            string report = Path.Combine(appData, "report.txt");
            File.WriteAllText(report, "transfer done");
            try
            {
                SessionLogger.MaxSessionAmount = 2;
                SessionLogger.StartNewSession(appData);
                SessionLogger.AddFileToSession(report);
                SessionLogger.SaveCurrentSession();
                string first = Directory.GetFiles(sessions, "*.zip").Single();
                using (ZipArchive zip = ZipFile.OpenRead(first))
                {
                    Assert.NotNull(zip.GetEntry("report.txt"));
                    Assert.NotNull(zip.GetEntry("UserSessionInfo.xml"));
                }

                for (int i = 0; i < 2; i++)
                {
                    SessionLogger.StartNewSession(appData);
                    SessionLogger.SaveCurrentSession();
                }
                string[] kept = Directory.GetFiles(sessions, "*.zip");
                Assert.Equal(2, kept.Length);
                Assert.DoesNotContain(first, kept);
            }
            finally
            {
                Directory.Delete(appData, true);
            }
        }

        [Fact]
        public void SessionStartRemovesOldFoldersAndCorruptZips()
        {
            string appData = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string sessions = Path.Combine(appData, "Sessions");
            string old = Path.Combine(sessions, "Session 2000-01-01 00-00-00 " + Guid.NewGuid());
            string recent = Path.Combine(sessions, "Session " + DateTime.Now.ToString(UserSession.DateTimeFormat) + " " + Guid.NewGuid());
            Directory.CreateDirectory(old);
            Directory.CreateDirectory(recent);
            File.WriteAllText(Path.Combine(sessions, "Session broken.zip"), "not a zip");
            try
            {
                SessionLogger.MaxSessionAmount = 2;
                SessionLogger.StartNewSession(appData);
                Assert.False(Directory.Exists(old));
                Assert.True(Directory.Exists(recent));
                Assert.Empty(Directory.GetFiles(sessions, "*.zip"));

                // more corrupt zips than sessions kept: none of them names an oldest session to delete
                for (int i = 0; i < 3; i++)
                    File.WriteAllText(Path.Combine(sessions, "Session broken " + i + ".zip"), "not a zip");
                SessionLogger.StartNewSession(appData);
                Assert.Empty(Directory.GetFiles(sessions, "*.zip"));
            }
            finally
            {
                Directory.Delete(appData, true);
            }
        }
    }
}
