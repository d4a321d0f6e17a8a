using System;
using System.IO;

namespace RendaNia.SessionLogger
{
    /// <summary>
    /// One session: files are copied into a folder named after the session. Save zips that folder
    /// into a .zip file with the same base name next to it, then deletes the folder.
    /// </summary>
    public class UserSession
    {
        /// <summary>
        /// User session file "name" (Default name).
        /// </summary>
        private const string m_userSessionFileName = "Session";

        /// <summary>
        /// User session datetime format. Changing the format might cause problems!
        /// </summary>
        private const string m_userSessionDateTimeFormat = "yyyy-MM-dd HH-mm-ss";

        /// <summary>
        /// User session info.
        /// </summary>
        private UserSessionInfo m_USI;

        /// <summary>
        /// Filename.
        /// </summary>
        private string m_filename = string.Empty;

        /// <summary>
        /// Filepath.
        /// </summary>
        private string m_filepath = string.Empty;

        /// <summary>
        /// Folderpath.
        /// </summary>
        private string m_folderpath = string.Empty;

        /// <summary>
        /// Constructor.
        /// </summary>
        public UserSession(string sessionFilesLocation)
        {
            // Local time is used, matching the DateTime.Now comparison in CleanUp.
            DateTime dtStarted = DateTime.Now;
            
            // Determine session filename.
            m_filename = m_userSessionFileName + " " + dtStarted.ToString(m_userSessionDateTimeFormat) + " " + Guid.NewGuid();
            // Determine session filepath.
            m_filepath = Path.Combine(sessionFilesLocation, m_filename + "." + FileExtension);
            // Determine session folderpath (temporary until session is saved).
            m_folderpath = Path.Combine(sessionFilesLocation, m_filename);

            // Delete possible old folder.
            if (Directory.Exists(m_folderpath))
            {
                // The guid in the name makes an existing folder unlikely. Any folder found is
                // removed together with its contents.
                Directory.Delete(m_folderpath, true);
            }
            
            // Create new directory.
            Directory.CreateDirectory(m_folderpath);
            
            // Create new user session info.
            m_USI = new UserSessionInfo(m_filepath, dtStarted);
        }

        /// <summary>
        /// Add file to the current session file collection.
        /// </summary>
        public void AddFile(string sourceFilePath, string destinationFilename)
        {
            // File.Copy without overwrite throws if a file of the same destination name was
            // already added to this session.
            File.Copy(sourceFilePath, Path.Combine(m_folderpath, destinationFilename));
        }

        /// <summary>
        /// Save current session.
        /// </summary>
        public void Save()
        {
            // Save user session info. Folder is zipped after this, so user session info saves file to correct folder.
            m_USI.Save();

            // Zip files.
            // Create new Zip -object.
            FileHandler.Zip zip = new FileHandler.Zip();

            // If zip creation is success, delete the folder.
            if (zip.CreateZip(m_filepath, m_folderpath))
            {
                // The folder is deleted only when zipping succeeds. After a failure it stays and
                // is removed by CleanUp once older than the preservation period.
                Directory.Delete(m_folderpath, true);
            }
            else
            {
                // Zipping failed.
                throw new Exception("Failed to zip files.");
            }
        }

        #region Public properties

        /// <summary>
        /// User session file extension.
        /// </summary>
        public static string FileExtension
        {
            get { return "zip"; }
        }

        /// <summary>
        /// User session datetime format.
        /// </summary>
        public static string DateTimeFormat
        {
            get { return m_userSessionDateTimeFormat; }
        }

        /// <summary>
        /// User session folderpath.
        /// </summary>
        public string FolderPath
        {
            get{return m_folderpath;}
        }

        #endregion
    }
}
