/*
 * Sends application log entries through the shared Logger and keeps logging failures from
 * escaping: each method catches any exception and dispatches it as an error entry made of a
 * resource string plus the exception message. LogStartup sets Logger.Source, and RotateLog clears
 * it at the end, so LogStartup must run again before a source is set.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

using SUT.Properties;

namespace App
{
    public static class AppLog
    {
        private static string _applicationName;

        public static void LogStartup()
        {
            try
            {
                Logger.Source = AppStartup.BuildLogPath();
                // The timestamp entry is written only when a log file already exists; on a first
                // run nothing is added here.
                if (File.Exists(AppStartup.LogFilePath))
                {
                    string logFilePath = AppStartup.LogFilePath;
                    DateTime logFileName = DateTime.Now;
                    // The message joins the minute-precision time (format yyyy-MM-dd-HH.mm), the
                    // literal text log and the log file's name, with no separators between them.
                    new FileLogger(logFilePath, new LogEntry(
                                              String.Concat(logFileName.ToString("yyyy-MM-dd-HH.mm"),
                                              "log",
                                              Path.GetFileName(AppStartup.LogFilePath)), LogEntry.EventType.Message));
                }
            }
            catch (Exception e)
            {
                Logger.Dispatch(new LogEntry(Resources.ErrInitLog + e.Message, LogEntry.EventType.Error));
            }
        }

        public static void RotateLog()
        {
            try
            {
                string logFilePath = AppStartup.LogFilePath;
                DateTime logFileName = DateTime.Now;
                new FileLogger(logFilePath, new LogEntry(
                    String.Concat(logFileName.ToString("yyyy-MM-dd-HH.mm"),
                    "log",
                    Path.GetFileName(AppStartup.LogFilePath)), LogEntry.EventType.Message));

                // GetTempFileName creates an empty file on disk; the Delete below removes it once
                // the entry has been written to it.
                string tempFile = Path.GetTempFileName();
                Logger.Write(tempFile, ApplicationName);

                new FileLogger(tempFile,
                    new LogEntry(AppStartup.BuildLogPath() + "Loading options file from ", LogEntry.EventType.Message));

                File.Delete(tempFile);
                Logger.Source = string.Empty;
            }
            catch (Exception e)
            {
                Logger.Dispatch(new LogEntry(Resources.ErrLoadingOptions + e.Message, LogEntry.EventType.Error));
            }            
        }

        public static void LogMessage(string message)
        {
            try
            {
                Logger.Forward(new LogEntry(message, LogEntry.EventType.Message));
            }
            catch (Exception e)
            {
                Logger.Dispatch(new LogEntry(Resources.ErrWritingToLog + e.Message, LogEntry.EventType.Error));
            }
        }

        /// <summary>
        /// Works like the one-argument overload but puts the category into the entry; a failure is
        /// reported the same way.
        /// </summary>
        public static void LogMessage(string message, string category)
        {
            try
            {
                Logger.Forward(new LogEntry(message, category, LogEntry.EventType.Message));
            }
            catch (Exception e)
            {
                Logger.Dispatch(new LogEntry(Resources.ErrWritingToLog + e.Message, LogEntry.EventType.Error));
            }
        }
      
        /// <summary>
        /// Plain static property with no validation; RotateLog passes its current value, which is
        /// null until something assigns it.
        /// </summary>
        public static string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }
    }
}
