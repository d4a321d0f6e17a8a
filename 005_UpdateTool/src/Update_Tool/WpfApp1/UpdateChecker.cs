using System;
using System.Xml;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.Generic;
using System.ComponentModel;

namespace App.Setup
{
    public class UpdateChecker
    {
        string scanPath = string.Empty;
        UpdateRegistry updateList;
        ToolEntry selectedEntry;

        public UpdateChecker(string listPath)
        {
            try
            {
                updateList = new UpdateRegistry(listPath);
                // The scan folder is always Resources under the application base directory,
                // whatever listPath is.
                scanPath = AppDomain.CurrentDomain.BaseDirectory + "Resources" + Path.DirectorySeparatorChar;
            }
            catch (Exception ex)
            {
                throw new Exception("constructor UpdateFileList error: " + ex.Message);
            }
        }
        private void updateFileList()
        {
            try
            {
                DirectoryInfo d = new DirectoryInfo(scanPath);
                // Every file in Resources must be XML with a non-empty CheckSum attribute on its
                // root. A single bad file aborts the whole scan.
                FileInfo[] Files = d.GetFiles("*.*");
                for (int i = 0; i < Files.Length; i = i + 1)
                {
                    string fileInfo = Files[i].Name;
                    // The name is cut at the first dot, e.g. "en.strings.xml" gives "en".
                    string fileName = fileInfo.IndexOf(".") < 0 ? fileInfo : fileInfo.Substring(0, fileInfo.IndexOf("."));
                    string path = scanPath + fileInfo;

                    string checkSum = makeFileCheckSum(path);
                    ToolEntry updateFile = new ToolEntry(fileName, checkSum, path);
                    updateList.Add(updateFile);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error reading list " + ex.Message);
            }
        }
        /// <summary>
        /// The checksum is read from the file's root attribute, not computed from the file
        /// contents.
        /// </summary>
        private string makeFileCheckSum(string fPath)
        {
            try
            {
                string checkSumData = String.Empty;

                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // With no resolver set, external DTDs and entities are not fetched while loading.
                doc.XmlResolver = null;
                doc.Load(fPath);

                XmlAttribute xmlCheckSum = null;

                XmlElement node = doc.DocumentElement;

                if (node == null)
                {
                    throw new Exception("'doc' element not found");
                }
                xmlCheckSum = node.Attributes["CheckSum"];

                if (xmlCheckSum == null)
                {
                    throw new Exception("attribute 'checksum' not found");
                }

                checkSumData = xmlCheckSum.Value;

                if (checkSumData == String.Empty)
                {
                    throw new Exception("'checkSumData' string is empty");
                }

                return checkSumData;
            }
            catch (Exception ex)
            {
                throw new Exception("makeFileCheckSum " + ex.Message);
            }
        }

        private void refreshBindings()
        {
            // Refresh and Reload call this while already holding the same lock. Monitor locks are
            // reentrant on one thread, so this does not deadlock.
            lock (this)
            {
                try
                {
                    string source = selectedEntry.DisplayName;
                    XmlDataProvider dp = null;
                    if (Application.Current.MainWindow != null)
                    {
                        // This expects the main window to be a SetupWindow that defines the
                        // "sourceCollection" resource. If selectedEntry is null, the failure is
                        // rethrown as a refreshBindings error.
                        SetupWindow window = Application.Current.MainWindow as SetupWindow;
                        dp = (XmlDataProvider)window.FindResource("sourceCollection");

                        // xmlDataProvider - the XmlDataProvider
                        dp.Source = new System.Uri(source, UriKind.RelativeOrAbsolute);
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("refreshBindings error: " + ex.Message);
                }
            }
        }
        public void Refresh()
        {
            lock (this)
            {
                try
                {
                    // Get scanped list
                    updateFileList();

                    selectedEntry = updateList.SelectEntry();

                    refreshBindings();
                }
                catch (Exception ex)
                {
                    throw new Exception("Scan error: " + ex.Message);
                }
            }
        }
        #region public functions
        public void Reload()
        {
            lock (this)
            {
                try
                {
                    selectedEntry = updateList.SelectEntry();
                    refreshBindings();
                }
                catch (Exception ex)
                {
                    throw new Exception("ReUpdate error " + ex.Message);
                }
            }
        }

        public List<ToolEntry> GetUpdates()
        {
            try
            {
                return updateList.Entries;
            }
            catch (Exception ex)
            {
                throw new Exception("GetFileList error: " + ex.Message);
            }
        }
        public string GetItemPath(string fileExtention)
        {
            try
            {
                foreach (ToolEntry uf in updateList.Entries)
                {
                    if (uf.Source == fileExtention)
                        return uf.Owner;
                }
                // This throws when no entry's Source matches. The message is wrapped again by the
                // catch below.
                throw new Exception("GetupdateNewVersion not found ");
            }
            catch (Exception ex)
            {
                throw new Exception("GetupdateNewVersion error: " + ex.Message);
            }
        }
        /// <summary>
        /// Bind the selected file to the window once it is shown (the scan at startup runs before the window exists)
        /// </summary>
        public void StartPrimaryThread()
        {
            Reload();
        }
        /// <summary>
        /// Text named by a key of SR in the selected strings file
        /// </summary>
        public string GetString(string name)
        {
            return GetXmlValue(string.Concat("/*/", name, "/text()"));
        }
        public string GetSettingValue(string fileExtension)
        {
            string path = $"/*/{fileExtension}/text()";
            return GetXmlValue(path);
        }
        public string GetXmlValue(string fileExtensionPath)
        {
            lock (this)
            {
                string value = string.Empty;
                try
                {
                    // The selected file is reloaded on every call.
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.XmlResolver = null;
                    // open source xml file
                    doc.Load(selectedEntry.DisplayName);
                    XmlNode node = doc.SelectSingleNode(fileExtensionPath);

                    if (node == null)
                    {
                        throw new Exception("GetNewFileCheckSumPath element not found: " + fileExtensionPath);
                    }

                    // get value
                    value = node.Value;

                    return value;
                }
                catch (Exception)
                {
                    // Any failure, including a missing node, yields an empty string. Callers
                    // cannot tell that apart from empty text.
                    return string.Empty;
                }
            }
        }
        #endregion

    }
}
