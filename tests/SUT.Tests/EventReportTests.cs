using System.IO;
using System.Linq;
using App;
using RendaNia.Branding;
using Xunit;

namespace SUT.Tests
{
    [Collection("Logger")]
    public class EventReportTests
    {
        [Fact]
        public void BrandDocumentIsWrittenWhenMissingAndReadBack()
        {
            SUTBrandDocument written = new SUTBrandDocument();
            File.Delete(written.FilePath);
            try
            {
                Assert.False(written.FileExists);
                written.CreateNewBrandDocument();
                Assert.True(written.FileExists);

                SUTBrandDocument read = new SUTBrandDocument();
                read.ReadSettingsFromBrandDocument();
                Assert.Equal("Event Reporting", read.GetWindowSetting(SUTBrandDocument.Windows.EVENT, SUTBrandDocument.WindowSettings.TITLE));
                Assert.EndsWith("Images\\msg_error.png", read.GetOptionValue("image", "error_icon", "location"));
            }
            finally
            {
                File.Delete(written.FilePath);
            }
        }

        [Fact]
        public void BrandDocumentReadsInfoWithoutNameAndColours()
        {
            SUTBrandDocument document = new SUTBrandDocument();
            File.WriteAllText(document.FilePath,
                "<application name=\"Live\"><info><option name=\"vendor\"><value>DRAVEVIO</value></option></info>" +
                "<windows/><toolbars/><functions/><images/>" +
                "<colorsets><colorset name=\"chart\"><option name=\"color\"><value>#FF0000</value></option></colorset></colorsets></application>");
            try
            {
                int errors = Logger.ErrorCount;
                document.ReadSettingsFromFile(BrandDocument.BrandDocumentType.Live);
                Assert.Equal(errors, Logger.ErrorCount);
                Assert.Equal("DRAVEVIO", document.GetApplicationInfo("vendor"));
                Assert.Equal(new[] { "#FF0000" }, document.GetColors("chart"));
            }
            finally
            {
                File.Delete(document.FilePath);
            }
        }

        [Fact]
        public void UnreadableBrandSectionIsLoggedWithItsDefinitionText()
        {
            TraceBuffer.RegisterDefaults();
            SUTBrandDocument document = new SUTBrandDocument();
            File.WriteAllText(document.FilePath, "<application name=\"Loader\"><windows/></application>");
            try
            {
                document.ReadSettingsFromBrandDocument();
                LogEntry entry = Logger.Entries.Last(e => e.Type == LogEntry.EventType.Error);
                Assert.Equal("Failed to read the image settings of the brand document. Reason: Failed to read image settings. Node not found.", entry.Message);
            }
            finally
            {
                File.Delete(document.FilePath);
            }
        }
    }
}
