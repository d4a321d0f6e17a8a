using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using FileHandler;

namespace RendaNia.SessionLogger
{
    /// <summary>
    /// Manages user session infos.
    /// </summary>
    public class UserSessionInfoManager
    {
        #region Auto properties

        /// <summary>
        /// User session information collection.
        /// </summary>
        public List<UserSessionInfo> Infos { get; set; }

        /// <summary>
        /// Caluculated string filepath to the oldest user session.
        /// </summary>
        public string FilepathToOldestUserSession
        {
            // Sorts Infos in place and returns the first entry. This relies on UserSessionInfo's
            // own comparison, and throws ArgumentOutOfRangeException when Infos is empty.
            get { return GetOldestFilepath(); }
        }

        #endregion

        #region Fields

        /// <summary>
        /// User session file "name".
        /// </summary>
        private const string m_userSessionInfosFileName = "UserSessionInfos.xml";

        /// <summary>
        /// Session file(s) storage location.
        /// </summary>
        private string m_sessionFilesLocation = string.Empty;

        /// <summary>
        /// User session infos file path.
        /// </summary>
        private string m_infosFilepath = string.Empty;

        #endregion

        #region Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public UserSessionInfoManager(string sessionFilesLocation, int currentSessionAmount)
        {
            // Set session files location.
            m_sessionFilesLocation = sessionFilesLocation;

            // Set user session infos file path.
            m_infosFilepath = Path.Combine(m_sessionFilesLocation, m_userSessionInfosFileName);

            // Create new info collection.
            Infos = new List<UserSessionInfo>();

            // Check if file exists.
            // If file does exist, read it.
            // If file does not exist, create builder.
            //   -> Build user session infos.
            if (File.Exists(m_infosFilepath))
            {
                // Load infos.
                LoadInfos();

                // Verify that same amount of infos are loaded.
                if (Infos.Count != currentSessionAmount)
                {
                    // The cached XML and the zip files on disk disagree, so the infos are rebuilt
                    // by opening every zip.
                    BuildInfos(); // Build user session infos.
                }
            }
            else
            {
                BuildInfos(); // Build user session infos.
            }
        }

        /// <summary>
        /// Load user session infos.
        /// </summary>
        private void LoadInfos()
        {
            // On any read or parse failure the exception is swallowed and Infos keeps the empty
            // list set in the constructor. With zero sessions the empty list then counts as
            // matching and no rebuild happens.
            try
            {
                // Serializer obj.
                XmlSerializer serializer = new XmlSerializer(typeof(List<UserSessionInfo>));

                // Reader obj
                TextReader reader = new StreamReader(m_infosFilepath);

                // Deserialize infos.
                Infos = (List<UserSessionInfo>)serializer.Deserialize(reader);

                // Close reader.
                reader.Close();
            }
            catch (Exception excep)
            {
                string exceptionMsg = excep.Message;
            }
        }

        /// <summary>
        /// Build user session infos. Infos are load from all sessions that exists at the location.
        /// </summary>
        private void BuildInfos()
        {
            // Clear infos.
            Infos.Clear();

            // Get current sessions.
            List<FileInfo> currentSessionFiles =
                FileReadWrite.GetFiles(m_sessionFilesLocation, "*." + UserSession.FileExtension);

            // Iterate through each file.
            foreach (FileInfo file in currentSessionFiles)
            {
                // Each zip is read separately, so a zip without a readable info file is skipped.
                // Infos.Count can then be lower than the zip count, and UserSessionManager uses
                // that difference to trigger InvalidZipCleanUp.
                try
                {
                    // Get User Session Info file from user session file.
                    byte[] bSessionInfo = null;
                    Zip zip = new Zip();
                    zip.GetFileFromZip(file.FullName, UserSessionInfo.UserSessionInfoFileName, out bSessionInfo);

                    // Deserialize.
                    Stream stream = FileReadWrite.ConvertByteArrayToStream(bSessionInfo);
                    XmlSerializer serializer = new XmlSerializer(typeof(UserSessionInfo));
                    TextReader textReader = new StreamReader(stream);
                    UserSessionInfo USI = (UserSessionInfo)serializer.Deserialize(textReader);
                    textReader.Close();
                    stream.Close();

                    // Add user session info to collection.
                    Infos.Add(USI);
                }
                catch (Exception excep)
                {
                    string exceptionMsg = excep.Message;
                }
            }
        }

        /// <summary>
        /// Get the oldest filepath.
        /// </summary>
        /// <returns></returns>
        private string GetOldestFilepath()
        {
            // Sort the collection based on the user session datetime property. Oldest session is the first one in list.
            Infos.Sort();

            // Get the first record.
            return Infos[0].Filepath;
        }

        /// <summary>
        /// Save user session infos.
        /// </summary>
        public void SaveInfos()
        {
            // Build new infos.
            BuildInfos();

            // Lock for thread safety.
            lock (Infos)
            {
                // A write failure is ignored. A missing or stale XML file is detected by the count
                // check on the next start and rebuilt.
                try
                {
                    // Serializer.
                    XmlSerializer serializer = new XmlSerializer(typeof(List<UserSessionInfo>));
                    // Writer.
                    TextWriter writer = new StreamWriter(m_infosFilepath);

                    // Serialize.
                    serializer.Serialize(writer, Infos);
                    // Close.
                    writer.Close();
                }
                catch (Exception excep)
                {
                    string exceptionMsg = excep.Message;
                }
            }
        }

        /// <summary>
        /// Reload user environment session infos.
        /// </summary>
        public void ReloadInfos()
        {
            // This rebuilds from the zip files themselves, not from the XML cache.
            BuildInfos();
        }

        #endregion
    }
}
