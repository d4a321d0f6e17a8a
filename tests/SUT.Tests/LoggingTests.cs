using System;
using System.IO;
using App;
using Xunit;

namespace SUT.Tests
{
    [Collection("Logger")]
    public class LoggingTests
    {
        [Fact]
        public void EntriesLoggedByTypeAreCountedAndKept()
        {
            int errors = Logger.ErrorCount, warnings = Logger.WarningCount, messages = Logger.MessageCount, loads = Logger.SessionLoadCount;
            LogEntry error = new LogEntry("count error", LogEntry.EventType.Error);
            LogEntry load = new LogEntry("count load", LogEntry.EventType.SessionLoad);
            Logger.Dispatch(error);
            Logger.Dispatch(new LogEntry("count warning", LogEntry.EventType.Warning));
            Logger.Dispatch(new LogEntry("count message", LogEntry.EventType.Message));
            Logger.Dispatch(load);

            Assert.Equal(errors + 1, Logger.ErrorCount);
            Assert.Equal(warnings + 1, Logger.WarningCount);
            Assert.Equal(messages + 1, Logger.MessageCount);
            Assert.Equal(loads + 1, Logger.SessionLoadCount);
            Assert.Contains(error, Logger.Entries);
            Assert.Equal(Logger.Entries.IndexOf(error) + 1, error.Index);
            Assert.DoesNotContain(load, Logger.Entries);
            Assert.Contains(load, Logger.AllEntries);

            Logger.ResetCounters();
            Assert.Equal(0, Logger.ErrorCount);
            Assert.Empty(Logger.Entries);
        }

        [Fact]
        public void ThreadAbortErrorIsKeptAsUserAction()
        {
            int errors = Logger.ErrorCount, actions = Logger.SessionUserActionCount;
            Logger.Dispatch(new LogEntry("Thread was being aborted.", LogEntry.EventType.Error));
            Assert.Equal(errors, Logger.ErrorCount);
            Assert.Equal(actions + 1, Logger.SessionUserActionCount);
        }

        [Fact]
        public void RecordReachesEntryAddedSubscriberAndDispatchDoesNot()
        {
            LogEntry seen = null;
            ProgressReportHandler handler = delegate (LogEntry entry) { seen = entry; };
            Logger.EntryAdded += handler;
            try
            {
                Logger.Dispatch(new LogEntry("silent", LogEntry.EventType.Message));
                Assert.Null(seen);
                LogEntry reported = new LogEntry("reported", LogEntry.EventType.Warning);
                Logger.Record(reported);
                Assert.Same(reported, seen);
            }
            finally
            {
                Logger.EntryAdded -= handler;
            }
        }

        [Fact]
        public void ForwardAppendsTheEntryToTheLogFileSet()
        {
            string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string path = directory + "\\startup.log";
            Logger.Source = path;
            try
            {
                Logger.Forward(new LogEntry("first line", LogEntry.EventType.Message));
                Logger.Forward(new LogEntry("second line", LogEntry.EventType.Error));
                string[] lines = File.ReadAllLines(path);
                Assert.Equal(2, lines.Length);
                Assert.EndsWith("] Message: first line", lines[0]);
                Assert.EndsWith("] Error: second line", lines[1]);
            }
            finally
            {
                Logger.Source = string.Empty;
                File.Delete(path);
                Directory.Delete(directory, true);
            }
        }

        [WindowsFact]
        public void ReportHoldsTheEntriesAskedFor()
        {
            Logger.Dispatch(new LogEntry("report error", LogEntry.EventType.Error));
            Logger.Dispatch(new LogEntry("report warning", LogEntry.EventType.Warning));
            string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                Logger.Write(true, false, false, Path.Combine(directory, "errors.txt"), "SUT");
                string errorsOnly = File.ReadAllText(Path.Combine(directory, "errors.txt"));
                Assert.Contains("Application name: SUT", errorsOnly);
                Assert.Contains("Only following item was logged: Errors", errorsOnly);
                Assert.Contains("Error: report error", errorsOnly);
                Assert.DoesNotContain("report warning", errorsOnly);

                Logger.Write(Path.Combine(directory, "all.txt"), "SUT");
                string all = File.ReadAllText(Path.Combine(directory, "all.txt"));
                Assert.Contains("Error: report error", all);
                Assert.Contains("Warning: report warning", all);
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }

    // Skipped outside Windows: the report header names the Windows user (WindowsIdentity), which exists only on Windows.
    public sealed class WindowsFactAttribute : FactAttribute
    {
        public WindowsFactAttribute()
        {
            if (!OperatingSystem.IsWindows())
                Skip = "The report header names the Windows user, which exists only on Windows";
        }
    }
}
