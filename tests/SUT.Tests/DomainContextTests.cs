using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using App;
using DriveStandIn;
using FileHandler;
using Xunit;

namespace SUT.Tests
{
    /// <summary>
    /// DomainContext: a package opened, its nodes confirmed and sent to the drive stand-in over TCP
    /// </summary>
    [Collection("Logger")]
    public class DomainContextTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "drive-" + Guid.NewGuid().ToString("N"));
        private readonly string m_vcx = MakeVcx();

        public void Dispose()
        {
            File.Delete(m_vcx);
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        internal static byte[] Content(int length, int seed)
        {
            byte[] data = new byte[length];
            for (int i = 0; i < length; i++)
                data[i] = (byte)(i * seed);
            return data;
        }

        // Three modules: mod1 (mandatory by COMPONENTS) app.bin to /flash, mod2 (optional) io.cfg to /app/config,
        // mod3 extra.txt to /data; a folder without content VDB is no module
        internal static string MakeVcx()
        {
            StringWriter xml = new StringWriter();
            new XmlSerializer(typeof(VCGIdentification)).Serialize(xml, new VCGIdentification { MCode = "M1234" });
            string path = Path.Combine(Path.GetTempPath(), "pkg-" + Guid.NewGuid().ToString("N") + ".vcx");
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                Add(zip, "IdentificationInfo.xml", Encoding.UTF8.GetBytes(xml.ToString()));
                Add(zip, "mod1/content.vdb", Vdb("app.bin\t", "mod1\t0\nmod2\t1", "/flash", "Motor control"));
                Add(zip, "mod1/app.bin", Content(600, 13));
                Add(zip, "mod2/content.vdb", Vdb("io.cfg\tconfig", "", "/app", "IO setup"));
                Add(zip, "mod2/io.cfg", Content(100, 7));
                Add(zip, "mod3/content.vdb", Vdb("extra.txt\t/data", "", "", "Extras"));
                Add(zip, "mod3/extra.txt", Content(30, 3));
                Add(zip, "docs/readme.vdb", Encoding.ASCII.GetBytes("\\$TABLE\tDEFS\t0\nSYMBOL\tVALUE\nPKGNAME\tDocs"));
            }
            return path;
        }

        private static byte[] Vdb(string file, string components, string route, string name)
        {
            return Encoding.ASCII.GetBytes("\\$TABLE\tFILES\t0\nFILENAME\tPATH\n" + file
                + "\n\\$TABLE\tCOMPONENTS\t0\nPATH\tOR" + (components == "" ? "" : "\n" + components)
                + "\n\\$TABLE\tDEFS\t0\nSYMBOL\tVALUE\nROUTE\t" + route + "\nPKGNAME\t" + name);
        }

        private static void Add(ZipArchive zip, string name, byte[] data)
        {
            using (Stream stream = zip.CreateEntry(name).Open())
                stream.Write(data, 0, data.Length);
        }

        private static void WaitForEnd(DomainContext domain, List<long> progress)
        {
            for (int i = 0; i < 2000 && domain.IsRunning; i++)
            {
                progress.Add(domain.CurrentDataSize);
                Thread.Sleep(5);
            }
            Assert.False(domain.IsRunning);
            progress.Add(domain.CurrentDataSize);
            domain.Finish();
        }

        [Fact]
        public void PackageOpensAndListsItsModulesWithTheirFiles()
        {
            DomainContext domain = new DomainContext();
            Assert.True(domain.OpenVcx(m_vcx));
            List<ConfigNode> nodes = domain.Configuration.Nodes.OrderBy(n => n.Name).ToList();
            Assert.Equal(new[] { "mod1", "mod2", "mod3" }, nodes.Select(n => n.FullPath));
            Assert.Equal(new[] { true, false, false }, nodes.Select(n => n.IsLocked));
            Assert.Equal("IO setup", nodes[1].Package.PackageName);
            Assert.Equal(new[] { "/flash/app.bin", "/app/config/io.cfg", "/data/extra.txt" },
                nodes.Select(n => ((ModuleItem)n.Children.Single()).Path));
            Assert.Equal("mod2/io.cfg", ((ConfigItem)nodes[1].Children[0]).FullPath);
            Assert.All(nodes, n => Assert.Same(domain.Configuration.Root, n.Parent));

            Assert.False(domain.OpenVcx(m_vcx + ".missing"));
        }

        [Fact]
        public void ConfirmedNodesAreSentToTheDriveWithProgress()
        {
            Drive drive = Drive.Start(new DriveSettings { Port = 0, Folder = m_folder });
            try
            {
                DomainContext domain = new DomainContext();
                domain.Settings.Interface = "127.0.0.1";
                domain.Settings.Port = (uint)drive.Port;
                Assert.True(domain.OpenVcx(m_vcx));
                Assert.True(domain.Configure(false, true));
                List<ConfigNode> nodes = domain.Configuration.Nodes;
                nodes.Single(n => n.Name == "mod2").IsChecked = false;

                List<long> progress = new List<long>();
                domain.SetNodes(nodes);
                Assert.True(domain.IsBusy);
                WaitForEnd(domain, progress);

                Assert.True(domain.Succeeded, domain.ErrorMessage);
                Assert.Equal(630, domain.TargetDataSize);
                Assert.Equal(0, progress.First());
                Assert.Equal(630, progress.Last());
                Assert.Equal(progress.OrderBy(p => p), progress);
                Assert.Equal(Content(600, 13), File.ReadAllBytes(Path.Combine(m_folder, "flash", "app.bin")));
                Assert.Equal(Content(30, 3), File.ReadAllBytes(Path.Combine(m_folder, "data", "extra.txt")));
                Assert.False(Directory.Exists(Path.Combine(m_folder, "app")));
                Assert.Contains("630 bytes", domain.Summary);
            }
            finally
            {
                drive.Stop();
            }
        }

        [Fact]
        public void TransferToAStoppedDriveFailsWithAMessage()
        {
            Drive drive = Drive.Start(new DriveSettings { Port = 0, Folder = m_folder });
            drive.Stop();
            DomainContext domain = new DomainContext();
            domain.Settings.Interface = "127.0.0.1";
            domain.Settings.Port = (uint)drive.Port;
            Assert.True(domain.OpenVcx(m_vcx));
            domain.SetNodes(domain.Configuration.Nodes);
            WaitForEnd(domain, new List<long>());

            Assert.False(domain.Succeeded);
            Assert.NotEqual(string.Empty, domain.ErrorMessage);
            Assert.Contains(domain.ErrorMessage, domain.Summary);
        }
    }
}
