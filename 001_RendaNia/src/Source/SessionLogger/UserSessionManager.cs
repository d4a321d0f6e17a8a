using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using FileHandler;

namespace RendaNia.SessionLogger
{
    /// <summary>
    /// Manages user sessions.
    /// </summary>
    public class UserSessionManager
    {
        /// <summary>
        /// Days to preserve unsaved user session folders.
        /// </summary>
        private const int m_preservationDays = 3;

        /// <summary>
        /// Session file(s) storage location.
        /// </summary>
        private string m_sessionFilesLocation = string.Empty;

        /// <summary>
        /// Maximum amount of user sessions to keep active.
        /// </summary>
        private ushort m_maxUserSessionAmount;

        /// <summary>
        /// Current amount of user sessions.
        /// </summary>
        private ushort m_currentUserSessionAmount;

        /// <summary>
        /// Manager for user session informations.
        /// </summary>
        private UserSessionInfoManager m_USIM;

        /// <summary>
        /// Current user session file collection.
        /// </summary>
        private List<FileInfo> m_currentUserSessions;

        /// <summary>
        /// Return current user session.
        /// </summary>
        public UserSession CurrentUserSession
        {
            // This is null when the maximum session amount is 0, because no session is created
            // then.
            get { return m_currentUserSession; }
        }

        /// <summary>
        /// Current user session.
        /// </summary>
        private UserSession m_currentUserSession;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sessionFilesLocation"></param>
        /// <param name="maxSessionAmount"></param>
        public UserSessionManager(string sessionFilesLocation, ushort maxSessionAmount)
        {
            // Set session files location.
            m_sessionFilesLocation = sessionFilesLocation;

            // Set maximum session amount.
            m_maxUserSessionAmount = maxSessionAmount;

            // Clean up old session folders.
            CleanUp();

            // Get current user sessions.
            GetCurrentUserSessions();

            // If max amount is not 0, new session is created. 
            //    -> Amount when closing the program (when passing this constructor) stays as x but new session is created.
            if (m_maxUserSessionAmount > 0)
            {
                // Start new user environment session.
                m_currentUserSession = new UserSession(sessionFilesLocation);
            }

            // Create new user session info manager. Has to be loaded before deleting redundant sessions.
            m_USIM = new UserSessionInfoManager(sessionFilesLocation, m_currentUserSessionAmount);

            // Delete the oldest redundant session(s).
            DeleteRedundantUserSessions();

            // Clean only if amounts do not match (no modifications).
            if (m_USIM.Infos.Count != m_currentUserSessionAmount)
            {
                // Clean up invalid zip files if any exists.
                InvalidZipCleanUp(sessionFilesLocation);
            }
        }

        /// <summary>
        /// Check & delete corrupted zip files.
        /// </summary>
        /// <param name="sessionFileLocation"></param>
        private void InvalidZipCleanUp(string sessionFileLocation)
        {
            // Gather files from session file location.
            List<FileInfo> fileCollection = FileReadWrite.GetFiles(sessionFileLocation, "*." + UserSession.FileExtension);

            // Iterate through each file.
            foreach (FileInfo file in fileCollection)
            {
                // A zip from which the info file cannot be read is treated as invalid and deleted.
                try
                {
                    // Get User Session Info file from user session file.
                    byte[] bSessionInfo = null;

                    // Create new Zip -object.
                    Zip zip = new Zip();

                    // Get info file from zip.
                    zip.GetFileFromZip(file.FullName, UserSessionInfo.UserSessionInfoFileName, out bSessionInfo);
                }
                catch (Exception)
                {
                    // Delete invalid file.
                    try
                    {
                        // Files that cannot be deleted are left in place and tried again on the
                        // next run.
                        File.Delete(file.FullName);
                    }
                    catch (Exception) 
                    {
                        // File might be locked (corrupted file most likely).
                    }
                }
            }
        }
        
        /// <summary>
        /// Clean up all the nonsensical user session folders. 
        /// These folders exist so that user session info (XML-file) can be added to the folder which contain the files that where collected during the session.
        /// These folders should be deleted right after the session if there have not happened any errors.
        /// 
        /// Errors that can happen during the session:
        /// folder contains xml-file and archive collected during the session.
        /// - User session info xml to folder
        /// - zip creation failed -> user session info xml ok but collected files are not archived. Everything else might be ok but still files delete so this can't cause too big of a mess.
        /// - deleting folder failed -> unlikely but if files are locked this error could happen.
        /// </summary>
        private void CleanUp()
        {
            // All directories in session file folder.
            List<DirectoryInfo> folders = FileReadWrite.GetFolders(m_sessionFilesLocation);

            // Verify that folders exist.
            if(folders.Count > 0)
            {
                // Iterate folders.
                foreach(DirectoryInfo dir in folders)
                {
                    // The folder name is the part after the last backslash.
                    int lastIndex = dir.FullName.LastIndexOf('\\') + 1;
                    // Get folder name.
                    string name = dir.FullName.Substring(lastIndex, dir.FullName.Length - lastIndex);

                    // Parse the name. Datetimestring is correct if string is correctly parsed.
                    string[] nameTokens = name.Split(' ');

                    // Name should have exactly 4 tokens.
                    if (nameTokens.Length == 4)
                    {
                        // Combine datetime string for parsing.
                        string datetimeString = nameTokens[1] + " " + nameTokens[2];

                        DateTime now = DateTime.Now; // Current datetime.
                        DateTime folderDatetime; // Folder datetime (parsing result)
                        // Folders whose names are not four tokens, or whose date and time do not
                        // parse, fall through to deletion. Any other folder placed in the session
                        // location is therefore removed.
                        if (DateTime.TryParseExact(datetimeString, UserSession.DateTimeFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out folderDatetime))
                        {
                            TimeSpan span = now - folderDatetime; // Difference between dates.
                            // Days is truncated to whole days. A folder 2 days 23 hours old is
                            // kept; at 3 days it is deleted. A folder dated in the future gives
                            // negative days and is kept.
                            if (span.Days < m_preservationDays) // Preservation check.
                            {
                                continue; // Do not delete folder.
                            }
                        }
                    }

                    // Delete the folder.
                    try
                    {
                        Directory.Delete(dir.FullName, true);
                    }
                    catch (Exception excep)
                    {
                        // A failed delete is ignored and retried on the next start.
                        string exceptionMsg = excep.Message;
                    }
                }
            }
        }

        /// <summary>
        /// Get current user session file collection.
        /// </summary>
        private void GetCurrentUserSessions()
        {
            // Get user session collection.
            m_currentUserSessions = FileReadWrite.GetFiles(m_sessionFilesLocation, "*." + UserSession.FileExtension);

            // Determine amount.
            m_currentUserSessionAmount = Convert.ToUInt16(m_currentUserSessions.Count);

            // During the constructor's first call m_USIM is still null, since it is created
            // afterwards. Later calls, after a deletion, rebuild the infos so the next oldest
            // lookup sees only the remaining files.
            if (m_USIM != null)
            {
                // Reload infos.
                m_USIM.ReloadInfos();
            }
        }
        
        /// <summary>
        /// Delete the oldest user session by datetime.
        /// </summary>
        private void DeleteOldestUserSession()
        {
            // Delete
            File.Delete(m_USIM.FilepathToOldestUserSession);
            // Reload.
            GetCurrentUserSessions();
        }

        /// <summary>
        /// Delete redundant user sessions.
        /// </summary>
        private void DeleteRedundantUserSessions()
        {
            // Go through while loop until all redundant sessions are deleted.
            while (m_currentUserSessionAmount > m_maxUserSessionAmount && m_USIM.Infos.Count > 0)
            {
                // Each pass deletes the oldest zip and recounts. With a maximum of 5 and 7 zips,
                // two are deleted. The Infos.Count guard stops the loop when no zip has readable
                // info, because the oldest lookup would throw on an empty list. The new current
                // session is not counted yet, because it is not zipped.
                DeleteOldestUserSession();
            }
        }

        /// <summary>
        /// Save current user session.
        /// </summary>
        public void SaveCurrentSession()
        {
            // With a maximum of 0 there is no current session object to save.
            if (m_maxUserSessionAmount > 0)
            {
                // If max amount is reached, delete the oldest session before saving the current one.
                if (m_currentUserSessionAmount == m_maxUserSessionAmount)
                {
                    // The constructor already brought the count down to the maximum or below.
                    // Deleting one here keeps the count at the maximum after saving: with a
                    // maximum of 3 and 3 zips, 3 becomes 2, then 3 after saving.
                    DeleteOldestUserSession();
                }

                // Save current user session.
                m_currentUserSession.Save();
            }
            
            // Session infos are saved even when the session itself is not saved.
            m_USIM.SaveInfos();
        }
    }
}
