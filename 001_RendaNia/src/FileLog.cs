using System;
using System.IO;
using RendaNia.SessionLogger;

namespace App
{
    public class SessionLog
    {
        private const string _strUserSessionInfoFileName = "Session";
        private const string CONSTDateTimeFormatter = "yyyy-MM-dd HH-mm-ss";
        private string _strLogFileSuffix;
        private string _strLogFile;
        private string _strPath;
        private UserSessionInfo _userSessionInfo;

        public SessionLog(string strBasePath)
        {
            _strLogFile = string.Empty;
            _strPath = string.Empty;
            _strLogFileSuffix = string.Empty;

            DateTime timeStamp = DateTime.Now;
            _strLogFileSuffix = string.Format("{0} {1}.log", string.Format("{0:" + CONSTDateTimeFormatter + "}", timeStamp), System.Diagnostics.Process.GetCurrentProcess().Id.ToString());
            _strLogFile = Path.Combine(strBasePath, _strLogFileSuffix);
            _strPath = Path.Combine(strBasePath, _strLogFileSuffix + "." + DefaultSessionFolder);

            if (Directory.Exists(_strLogFile))
            {
                Directory.Delete(_strLogFile, true);
            }

            Directory.CreateDirectory(_strLogFile);

            _userSessionInfo = new UserSessionInfo(_strPath, timeStamp);
        }

        public void SaveFile(string strFilePath, string strFileName)
        {
            File.Copy(strFilePath, Path.Combine(_strLogFile, strFileName));
        }

        public void Save()
        {
            _userSessionInfo.Save();
            SessionFileDecoder decoder = new SessionFileDecoder();
            decoder.ArchiveName = "." + Path.GetFileName(_strPath);
            if (decoder.Compress(_strPath, _strLogFile))
            {
                Directory.Delete(_strLogFile, true);
                return;
            }

            throw new Exception("Failed to create the session archive.");
        }

        public static string DefaultSessionFolder
        {
            get { return "Session"; }
        }

        public static string TimestampPattern
        {
            get { return CONSTDateTimeFormatter; }
        }

        public string FilePath
        {
            get { return _strLogFile; }
        }

    }
}
