using System;
using System.IO;
using System.Linq;
using App;
using Xunit;

namespace SUT.Tests
{
    /// <summary>
    /// Batch mode: a configuration file read by ConfigLoader into the run's options and the package's selection
    /// </summary>
    [Collection("Logger")]
    public class ConfigLoaderTests : IDisposable
    {
        private class Options : IRuntimeOptions
        {
            public bool Verbose { get; set; }
            public DomainContext Workspace { get; } = new DomainContext();
            public string OutputPath { get; set; } = string.Empty;
            public bool AutoStart { get; set; }
        }

        private readonly string m_vcx = DomainContextTests.MakeVcx();
        private readonly string m_config = Path.Combine(Path.GetTempPath(), "run-" + Guid.NewGuid().ToString("N") + ".cfg");

        public void Dispose()
        {
            File.Delete(m_vcx);
            File.Delete(m_config);
        }

        private Options Load(params string[] lines)
        {
            File.WriteAllLines(m_config, lines);
            Options options = new Options();
            new ConfigLoader(options).LoadFile(m_config);
            return options;
        }

        [Fact]
        public void GeneralImportAndSelectionSectionsSetTheOptionsAndSelectTheNamedNodes()
        {
            Options options = new Options();
            File.WriteAllLines(m_config, new[] {
                "[general]", "port = 3", "timeout=2500", "retries = 2", "comment = Nightly update",
                "[import]", "filename = " + m_vcx, "outputfile = /tmp/report.txt", "shutdown = yes",
                "[selection]", "exclude = *", "include = \"mod1\", mod3  " });
            ConfigLoader loader = new ConfigLoader(options);
            loader.LoadFile(m_config);
            loader.Apply(options.Workspace.Configuration);

            ConnectionSettings settings = options.Workspace.Settings;
            Assert.Equal("COM3", settings.Interface);
            Assert.Equal(2500, settings.Timeout);
            Assert.Equal(2, settings.Retries);
            Assert.Equal("nightly update", settings.Comment);
            Assert.Equal("/tmp/report.txt", options.OutputPath);
            Assert.True(options.AutoStart);
            Assert.Equal(new[] { "mod1", "mod3" },
                options.Workspace.Configuration.Nodes.Where(n => n.IsChecked).Select(n => n.Name).OrderBy(n => n));
        }

        [Fact]
        public void MissingPackageOrGeneralSectionIsRefused()
        {
            string missing = Path.Combine(Path.GetTempPath(), "none-" + Guid.NewGuid().ToString("N") + ".vcx");
            Exception e = Assert.ThrowsAny<Exception>(() => Load("[general]", "[import]", "filename = " + missing));
            Assert.Equal("File " + missing + " not found.", e.Message);

            // without filename the package beside the configuration file is taken
            e = Assert.ThrowsAny<Exception>(() => Load("[general]", "[import]"));
            Assert.Equal("File " + Path.ChangeExtension(m_config, ".vcx") + " not found.", e.Message);

            Assert.ThrowsAny<Exception>(() => Load("[setup]", "port = 2", "[import]", "filename = " + m_vcx));
            e = Assert.ThrowsAny<Exception>(() => Load("[general]", "timeout = soon"));
            Assert.Equal("The timeout in section [general] is not a number.", e.Message);
        }
    }
}
