extern alias Updater;

using System;
using System.IO;
using System.Threading;
using Updater::App.Setup;
using Xunit;
using UpdaterSettings = Updater::ToolUpdater.Settings;

namespace SUT.Tests
{
    public class UpdaterTests : IDisposable
    {
        private readonly string source = Path.Combine(Path.GetTempPath(), "update-source-" + Guid.NewGuid().ToString("N"));
        private readonly string package = "Setup-" + Guid.NewGuid().ToString("N") + ".bin";

        public UpdaterTests()
        {
            Directory.CreateDirectory(source);
            File.WriteAllBytes(Path.Combine(source, package), new byte[3000]);
            File.WriteAllText(Path.Combine(source, "update.xml"),
                "<Update Version=\"2.1.0.0\" File=\"" + package + "\" Size=\"3000\"><Changes>Faster transfer</Changes></Update>");
        }

        public void Dispose()
        {
            Directory.Delete(source, true);
            File.Delete(Path.Combine(Path.GetTempPath(), package));
        }

        private static UpdateDownloader Check(string url, string version)
        {
            UpdaterSettings settings = new UpdaterSettings { Name = "SUT", Version = version, URL = url };
            UpdateDownloader downloader = new UpdateDownloader(settings);
            downloader.State = SlotKind.CheckingForUpdate;
            Assert.True(SpinWait.SpinUntil(() => downloader.State != SlotKind.CheckingForUpdate, 10000));
            return downloader;
        }

        [Fact]
        public void SettingsFileOfTheMainWindowIsReadByTheUpdater()
        {
            string file = Path.GetTempFileName();
            try
            {
                new global::ToolUpdater.Settings
                {
                    ProcessID = "42", Name = "SUT", Vendor = "DRAVEVIO", BrandID = "7", Version = "1.2.0.0",
                    URL = "http://127.0.0.1:8080/update.xml", Path = "SUT.exe", silent = true
                }.XMLFile(file);

                UpdaterSettings read = SettingsReader.LoadSettings(file);

                Assert.Equal(new[] { "42", "SUT", "DRAVEVIO", "7", "1.2.0.0", "http://127.0.0.1:8080/update.xml", "SUT.exe" },
                    new[] { read.ProcessID, read.Name, read.Vendor, read.BrandID, read.Version, read.URL, read.Path });
                Assert.True(read.silent);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CheckFindsTheNewerVersionAtTheUpdateSourceAndNoneWhenCurrent()
        {
            UpdateDownloader older = Check(Path.Combine(source, "update.xml"), "2.0.9.0");
            Assert.Equal(SlotKind.UpdateAvailable, older.State);
            Assert.Equal("2.1.0.0", older.AvailableUpdate.Version);
            Assert.Equal("Faster transfer", older.AvailableUpdate.Changes);

            Assert.Equal(SlotKind.UpToDate, Check(Path.Combine(source, "update.xml"), "2.1.0.0").State);
        }

        [Fact]
        public void DownloadLandsTheOfferedFile()
        {
            UpdateDownloader downloader = Check(Path.Combine(source, "update.xml"), "1.0.0.0");
            downloader.State = SlotKind.Downloading;

            Assert.True(SpinWait.SpinUntil(() => downloader.State != SlotKind.Downloading, 10000));
            Assert.Equal(SlotKind.ReadyToInstall, downloader.State);
            Assert.Equal(3000, new FileInfo(Path.Combine(Path.GetTempPath(), package)).Length);
        }

        [Fact]
        public void MissingUpdateSourceFailsWithItsError()
        {
            UpdateDownloader downloader = Check(Path.Combine(source, "missing.xml"), "1.0.0.0");

            Assert.Equal(SlotKind.Failed, downloader.State);
            Assert.Contains("missing.xml", downloader.ErrorMessage);
        }
    }
}
