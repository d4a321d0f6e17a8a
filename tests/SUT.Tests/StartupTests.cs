using System;
using System.IO;
using System.IO.Compression;
using App;
using Xunit;

namespace SUT.Tests
{
    [Collection("Logger")]
    public class StartupTests : IDisposable
    {
        private readonly string m_folder = Directory.CreateTempSubdirectory("sut-start").FullName;

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        // SettingsManager finds the folder of the settings file by its last backslash, as on Windows
        private string SettingsPath
        {
            get { return m_folder + "\\Settings.xml"; }
        }

        [Fact]
        public void OptionsSavedAreLoadedBack()
        {
            SettingsManager saved = new SettingsManager();
            saved.Options.GeneralOptions.AutoClose = true;
            saved.Options.GeneralOptions.Language = "English.xml";
            Assert.True(saved.SaveSettings(SettingsPath));

            SettingsManager loaded = new SettingsManager();
            Assert.True(loaded.LoadSettings(SettingsPath));
            Assert.True(loaded.Options.GeneralOptions.AutoClose);
            Assert.Equal("English.xml", loaded.Options.GeneralOptions.Language);
            Assert.Equal(9600, loaded.Options.CommOptions.BaudRate);
        }

        [Fact]
        public void MissingOrBrokenSettingsFileKeepsTheDefaults()
        {
            SettingsManager settings = new SettingsManager();
            Assert.False(settings.LoadSettings(SettingsPath));
            File.WriteAllText(SettingsPath, "<UserOptions><GeneralOptions>");
            Assert.False(settings.LoadSettings(SettingsPath));
            Assert.Equal("COM1", settings.Options.CommOptions.ComPort);
            Assert.Equal(512u, settings.Options.HMIOptions.MaxMessageSize);
        }

        // The language switch asks the program's application (PresentationFramework stand-in) for its main window.
        [Fact]
        public void TextByIdComesInTheChosenLanguageAndASwitchChangesIt()
        {
            string second = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lang", "Test.xml");
            File.WriteAllText(second, "<Language Language=\"Test\"><Text ID=\"lang_text_event_about.title\">Info</Text></Language>");
            new AppStartup();
            try
            {
                AppStartup.CurrentOptions.GeneralOptions.Language = "Test.xml";
                AppStartup.BootstrapperInstance.Initialize();
                Assert.Equal("Info", AppStartup.BootstrapperInstance.GetTextById("about.title"));

                AppStartup.CurrentOptions.GeneralOptions.Language = "English.xml";
                AppStartup.BootstrapperInstance.ApplyLanguage();
                Assert.Equal("About", AppStartup.BootstrapperInstance.GetTextById("about.title"));
            }
            finally
            {
                File.Delete(second);
            }
        }

        // Help > Contents is enabled only while the manual the main window names stands beside the program
        [Fact]
        public void ManualStandsBesideTheProgram()
        {
            string help = string.Concat(AppDomain.CurrentDomain.BaseDirectory, "SUT.pdf");
            Assert.StartsWith("%PDF-", File.ReadAllText(help));
        }

        [Fact]
        public void ConfigurationIsTakenOnlyWithinSevenDaysOfItsDate()
        {
            SettingsManager settings = new SettingsManager();
            Assert.ThrowsAny<Exception>(() => settings.CheckConfigurationDate());
            settings.Options.GeneralOptions.BrandFileCreationDate = StringEncoder.Transform(DateTime.Now.ToString());
            settings.CheckConfigurationDate();
            settings.Options.GeneralOptions.BrandFileCreationDate = StringEncoder.Transform(DateTime.Now.AddDays(-8).ToString());
            Assert.ThrowsAny<Exception>(() => settings.CheckConfigurationDate());
            settings.Options.GeneralOptions.BrandFileCreationDate = StringEncoder.Transform(DateTime.Now.AddDays(1).ToString());
            Assert.ThrowsAny<Exception>(() => settings.CheckConfigurationDate());
        }

        [Fact]
        public void ExtractedConfigurationIsWrittenAndDated()
        {
            SettingsManager settings = new SettingsManager();
            Assert.True(settings.ExtractConfiguration(m_folder));
            string written = File.ReadAllText(Path.Combine(m_folder, "appconf.xaml"));
            Assert.Contains("SupportedDevices", written);
            DateTime date = DateTime.Parse(StringEncoder.Transform(settings.Options.GeneralOptions.BrandFileCreationDate));
            Assert.True((DateTime.Now - date).TotalMinutes < 1);
        }

        [Fact]
        public void BinaryConfigurationIsReadBackByItsEncodedName()
        {
            string archive = Path.Combine(m_folder, "appconf.bin");
            string name = StringEncoder.Transform(StringLookup.GetString(880));
            using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open()))
            {
                writer.Write("<ResourceDictionary />");
            }
            Assert.NotEqual(StringLookup.GetString(880), name);

            XmlFileReader reader = new XmlFileReader(name);
            Assert.Equal("<ResourceDictionary />", new StreamReader(reader.Read(archive)).ReadToEnd());
            reader.Close();
        }
    }
}
