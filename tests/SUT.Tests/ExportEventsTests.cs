using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SUT_Domain;
using SystemUpdateTool;
using Xunit;

namespace SUT.Tests
{
    /// <summary>
    /// Tools > Export Events (MainWindow3): the log files are collected, put in the export and checked
    /// </summary>
    public class ExportEventsTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
        private readonly string m_logs;
        private readonly string m_collected;

        public ExportEventsTests()
        {
            m_logs = Directory.CreateDirectory(Path.Combine(m_folder, "Log")).FullName;
            m_collected = Directory.CreateDirectory(Path.Combine(m_folder, "collected")).FullName;
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void LogCollectionMovesTheProgramsLogFilesAndLeavesTheSettingsFile()
        {
            File.WriteAllText(Path.Combine(m_logs, "SUT.log"), "started");
            File.WriteAllText(Path.Combine(m_logs, "SUT.2025-02-01.log"), "earlier");
            File.WriteAllText(Path.Combine(m_logs, "Settings.xml"), "<UserOptions />");

            List<FileInfo> collected = SettingsWrapper.CollectLogFiles(Path.Combine(m_logs, "SUT.log"), m_collected);

            Assert.Equal(2, collected.Count);
            Assert.Equal("started", File.ReadAllText(Path.Combine(m_collected, "SUT.log")));
            Assert.True(File.Exists(Path.Combine(m_collected, "SUT.2025-02-01.log")));
            Assert.Equal(new[] { Path.Combine(m_logs, "Settings.xml") }, Directory.GetFiles(m_logs));
        }

        [Fact]
        public void VerifierAcceptsACompleteExportAndRefusesOneWithAFileMissingOrNoFile()
        {
            string export = Path.Combine(m_folder, "SUT 2025-02-01 10.00.00");
            string attachments = Directory.CreateDirectory(Path.Combine(export, SettingsWrapper.GetMailAttachmentFolderName())).FullName;
            Assert.False(new ExportVerifier().ExportXMLFile(export, m_collected));

            foreach (string name in new[] { "SUT.log", "ErrorLog.txt" })
            {
                File.WriteAllText(Path.Combine(m_collected, name), name);
                File.Copy(Path.Combine(m_collected, name), Path.Combine(attachments, name));
            }
            Assert.True(new ExportVerifier().ExportXMLFile(export, m_collected));
            XElement list = XElement.Load(Path.Combine(attachments, "Export.xml"));
            Assert.Equal(new[] { "ErrorLog.txt", "SUT.log" }, list.Elements("File").Select(e => e.Value).OrderBy(n => n));

            File.Delete(Path.Combine(attachments, "SUT.log"));
            Assert.False(new ExportVerifier().ExportXMLFile(export, m_collected));
        }
    }
}
