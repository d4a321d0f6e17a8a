using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace App
{
    public static class SessionLogManager
    {
        private static bool _bEnableLogging;
        private static string _strLogDir;
        private static SessionCleaner _lPath;
        private static UInt16 _maxSessionAmount;

        static SessionLogManager()
        {
            _bEnableLogging = true;
            _strLogDir = string.Empty;
            _lPath = null;
        }

        private static bool IsLoggingEnabled(bool bEnsureLogDir)
        {
            
                if ( !_bEnableLogging )
                {
                    return false;
                }

                if (bEnsureLogDir)
                {
                    if ( MaxSessionAmount == 0 )
                    {
                        return false;
                    }
                }

                return true;
        }

        public static void Initialize(string strLogDir)
        {
            _strLogDir = Path.Combine(strLogDir, "Logs");

            if (!Directory.Exists(_strLogDir))
            {
                Directory.CreateDirectory(_strLogDir);
            }

            _lPath = new SessionCleaner(_strLogDir, MaxSessionAmount);

            _bEnableLogging = true;
        }

        public static void Flush()
        {
            if (IsLoggingEnabled(true))
            {
                _lPath.Cleanup();
            }
        }

        public static void Log(string strFilePath)
        {
            if (IsLoggingEnabled(true))
            {
                _lPath.Archive.SaveFile(strFilePath, Path.GetFileName(strFilePath));
            }
        }
        public static void Log(string strFilePath, string strFileName)
        {

            if (IsLoggingEnabled(true))
            {
                _lPath.Archive.SaveFile(strFilePath, strFileName);
            }
        }

        public static UInt16 MaxSessionAmount
        {
            get { return _maxSessionAmount; }
            set { _maxSessionAmount = value; }
        }

        public static string CurrentLogFilePath
        {
            get
            {
                if (_lPath.Archive != null)
                {
                    return _lPath.Archive.FilePath;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public static List<FileInfo> SessionFiles
        {
            get { return FileSearcher.GetFiles(_strLogDir,
                                                        "*." + SessionLog.DefaultSessionFolder,
                                                        SearchOption.TopDirectoryOnly); }
        }
    }
}
