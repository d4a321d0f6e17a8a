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
                LogWriter.LogStartup(AppStartup.BuildLogPath());
                if (File.Exists(AppStartup.LogFilePath))
                {
                    string logFilePath = AppStartup.LogFilePath;
                    DateTime logFileName = DateTime.Now;
                    LogWriter.LogMessage(logFilePath,
                                              String.Concat(logFileName.ToString("yyyy-MM-dd-HH.mm"),
                                              "log",
                                              Path.GetFileName(AppStartup.LogFilePath)));
                }
            }
            catch (Exception e)
            {
                Logger.LogError(new LogEntry(Resources.ErrInitLog + e.Message, LogEntry.EventType.Error));
            }
        }

        public static void RotateLog()
        {
            try
            {
                string logFilePath = AppStartup.LogFilePath;
                DateTime logFileName = DateTime.Now;
                LogWriter.LogMessage(logFilePath,
                    String.Concat(logFileName.ToString("yyyy-MM-dd-HH.mm"),
                    "log",
                    Path.GetFileName(AppStartup.LogFilePath)));

                string tempFile = Path.GetTempFileName();
                Logger.SaveToFile(tempFile, Encoding.Default);

                LogWriter.LogMessage(tempFile,
                    LogWriter.LogDirectory + "Loading options file from ");

                File.Delete(tempFile);
                LogWriter.RotateLog();
            }
            catch (Exception e)
            {
                Logger.LogError(new LogEntry(Resources.ErrLoadingOptions + e.Message, LogEntry.EventType.Error));
            }            
        }

        public static void LogMessage(string message)
        {
            try
            {
                LogWriter.LogMessage(message);
            }
            catch (Exception e)
            {
                Logger.LogError(new LogEntry(Resources.ErrWritingToLog + e.Message, LogEntry.EventType.Error));
            }
        }

        public static void LogMessage(string message, string category)
        {
            try
            {
                LogWriter.LogMessage(message, category);
            }
            catch (Exception e)
            {
                Logger.LogError(new LogEntry(Resources.ErrWritingToLog + e.Message, LogEntry.EventType.Error));
            }
        }
      
        public static string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }
    }
}
