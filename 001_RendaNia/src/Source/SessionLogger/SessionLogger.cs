using System.Collections.Generic;
using System.IO;

using RendaNia.SessionLogger;

namespace RendaNia.SessionLogger
{
    /// <summary>
    /// Static entry point for session logging. Until StartNewSession runs, every call here does
    /// nothing and CurrentSessionFolderPath is empty.
    /// </summary>
    public static class SessionLogger
    {
        #region Auto properties

        /// <summary>
        /// Must be set before StartNewSession, because the value is copied into the session manager
        /// there. A value of 0 means no session folder is created and files are not added.
        /// </summary>
        public static ushort MaxSessionAmount { get; set; }
        public static string CurrentSessionFolderPath
        {
            get
            {
                // This is empty before StartNewSession, and also when MaxSessionAmount was 0,
                // since then no current session exists.
                if (m_USM != null && m_USM.CurrentUserSession != null)
                {
                    return m_USM.CurrentUserSession.FolderPath;
                }
                return string.Empty;
            }
        }
        
        /// <summary>
        /// List of all current session files from the current file location.
        /// </summary>
        public static List<FileInfo> SessionFiles
        {
            get { return FileHandler.FileReadWrite.GetFiles(m_sessionFilesLocation, "*." + UserSession.FileExtension); }
        }

        #endregion

        #region Fields

        private static bool m_started = false;

        /// <summary>
        /// Session file(s) storage location.
        /// </summary>
        private static string m_sessionFilesLocation = string.Empty;

        /// <summary>
        /// User session manager.
        /// </summary>
        private static UserSessionManager m_USM = null;

        #endregion

        #region Methods

        /// <summary>
        /// Check prerequisites, if any of the prerequisites are not met then function returns always false.
        /// </summary>
        /// <param name="checkMaxSessionAmount"></param>
        /// <returns></returns>
        private static bool CanContinue(bool checkMaxSessionAmount)
        {
            if (!m_started)
            {
                return false;
            }

            // Adding files needs a current session, which exists only when the maximum is above 0.
            // Saving skips this check, so session infos are still written with a maximum of 0.
            if (checkMaxSessionAmount)
            {
                if (MaxSessionAmount == 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Start new session.
        /// </summary>
        /// <param name="applicationDataFolder"></param>
        public static void StartNewSession(string applicationDataFolder)
        {
            m_sessionFilesLocation = Path.Combine(applicationDataFolder, "Sessions");

            if (!Directory.Exists(m_sessionFilesLocation))
            {
                Directory.CreateDirectory(m_sessionFilesLocation);
            }

            // Calling StartNewSession again replaces the manager. The previous unsaved session
            // folder stays on disk until a later CleanUp removes it once it is old enough.
            m_USM = new UserSessionManager(m_sessionFilesLocation, MaxSessionAmount);
            m_started = true;
        }

        /// <summary>
        /// Save current session.
        /// </summary>
        public static void SaveCurrentSession()
        {
            if (CanContinue(false))
            {
                m_USM.SaveCurrentSession();
            }
        }

        /// <summary>
        /// Add file to current session.
        /// </summary>
        /// <param name="sourceFilePath"></param>
        public static void AddFileToSession(string sourceFilePath)
        {
            if (CanContinue(true))
            {
                m_USM.CurrentUserSession.AddFile(sourceFilePath, Path.GetFileName(sourceFilePath));
            }
        }

        /// <summary>
        /// Add file to current session.
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <param name="destinationFilename"></param>
        public static void AddFileToSession(string sourceFilePath, string destinationFilename)
        {
            if (CanContinue(true))
            {
                m_USM.CurrentUserSession.AddFile(sourceFilePath, destinationFilename);
            }
        }

        #endregion
    }
}
