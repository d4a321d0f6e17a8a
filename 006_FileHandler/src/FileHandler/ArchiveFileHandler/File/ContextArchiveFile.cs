/*
 * Keeps resource entries in a two-level map (group, then subgroup) along with a VCGIdentification
 * record, and converts both to and from a password-protected zip archive. Loading extracts the
 * archive into a fresh temp directory, deserializes the identification XML from its root, and
 * turns each directory into a group whose entries are read from files by extension. Export first
 * merges in entries from any archive already at the target path, without replacing entries held in
 * memory. It then writes optional registry texts, every entry and the identification XML into a
 * temp directory, and compresses that directory only if the XML was written. BuildIndexedResources
 * pairs the text group's serializers by the numeric id in their file names.
 */
#region usings

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using FileHandler;
using VFC.CommUtils;
using VFC.CommUtils.Logging;
using VFC.CommUtils.Xml;

#endregion

namespace App {

    public class ResourceIndex {
        #region private consts

        private const string _cVdbFileExt = ".vdb";
        private const string _cVbnFileExt = ".vbn";
        /// <summary>
        /// Name of the identification XML at the archive root; ReadIn reads it and
        /// SaveIdentificationIdsInfo writes it.
        /// </summary>
        private const string _cXmlIdentificationFile = "IdentificationInfo.xml";
        private const string _cTextDirectory = "TEXTS";

        #endregion

        #region private vars

        private VCGIdentification _mVcgIdentification;

        #endregion

        #region impl con

        /// <summary>
        /// Loads from an existing archive; if extraction fails, Entries stays empty and
        /// IdentificationInfo stays null.
        /// </summary>
        public ResourceIndex(string p_sEditingFile) {
            ReadIn(p_sEditingFile);
        }

        /// <summary>
        /// Starts an empty index; Export sets TextsIncluded on this object when a registry with
        /// entries is passed, and serializes it to XML.
        /// </summary>
        public ResourceIndex(VCGIdentification p_oIdentification) {
            IdentificationInfo = p_oIdentification;
        }

        #endregion
        #region public props

        /// <summary>
        /// The outer key is the group name, which also becomes a directory in the archive; the
        /// inner key is the file name without its extension, or the numeric id for AppIdFile
        /// entries.
        /// </summary>
        public Dictionary<string, Dictionary<string, ResourceEntry>> Entries = new Dictionary<string, Dictionary<string, ResourceEntry>>();

        public int DirectoryCount {
            get { return Entries.Count; }
        }

        public VCGIdentification IdentificationInfo {
            get { return _mVcgIdentification; }
            set { _mVcgIdentification = value; }
        }

        #endregion


        /// <summary>
        /// Creates the group on first use; an existing entry under the same subgroup is replaced,
        /// so the last call wins.
        /// </summary>
        public void AddEntry(string p_sGroup, string p_sSubGroup, ResourceEntry p_oValue) {         
            var k_oYear = new Dictionary<string, ResourceEntry>();
            if (Entries.ContainsKey(p_sGroup))
                k_oYear = Entries[p_sGroup];
            else
                Entries.Add(p_sGroup, k_oYear);
       
            if (k_oYear.ContainsKey(p_sSubGroup))
            {                
                k_oYear.Remove(p_sSubGroup);
            }
            k_oYear[p_sSubGroup] = p_oValue;              
        }

        /// <summary>
        /// Returns null when either the group or the subgroup is absent.
        /// </summary>
        public ResourceEntry FindEntry(string p_sGroup, string p_sSubGroup) {
            var k_oYear = new Dictionary<string, ResourceEntry>();
            if (Entries.ContainsKey(p_sGroup))
                k_oYear = Entries[p_sGroup];
            else
                return null;

            if (k_oYear.ContainsKey(p_sSubGroup)) {
                return k_oYear[p_sSubGroup];
            }
            return null;
        }

        /// <summary>
        /// The default file is stored with the same key as both group and subgroup; the cast throws
        /// InvalidCastException if that entry is of another ResourceEntry type.
        /// </summary>
        public DataSetTextSerializer FindDefaultFile() {
            ResourceEntry k_oEntry = FindEntry(Globals.cTextContextPropertiesKeyName, Globals.cTextContextPropertiesKeyName);
            if (k_oEntry != null) {
                return (DataSetTextSerializer)k_oEntry;
            }
            return null;
        }

        /// <summary>
        /// Only the text group is scanned; names that ParseResourceName rejects are skipped. A
        /// prefix matching one pair of table strings yields a TextResource, the other pair an
        /// attachment, and the second loop joins them by id. For example, entries parsing to id 5
        /// with one prefix of each kind give key 5 with Attachment set. A repeated id within one
        /// kind makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public Dictionary<int, TextResource> BuildIndexedResources() {
            var k_oResources = new Dictionary<int, TextResource>();
            var k_oAttachments = new Dictionary<int, DataSetTextSerializer>();

            if (Entries.ContainsKey(Globals.cTextContextPropertiesKeyName)) {
                string k_sPrefix = string.Empty;
                int k_iId = 0;
                foreach (ResourceEntry k_oEntry in Entries[Globals.cTextContextPropertiesKeyName].Values) {
                    // Throws InvalidCastException if the text group holds any entry that is not a
                    // DataSetTextSerializer.
                    var k_oSerializer = (DataSetTextSerializer)k_oEntry;
                    if (ParseResourceName(k_oSerializer.SourceName, out k_sPrefix, out k_iId)) {
                        string k_sLowerPrefix = k_sPrefix.ToLower(new CultureInfo(TagTable.GetString(1012), false));
                        if (k_sLowerPrefix.StartsWith(TagTable.GetString(1023)) || k_sLowerPrefix.StartsWith(TagTable.GetString(1032))) {
                            k_oResources.Add(k_iId, new TextResource(k_iId, k_oSerializer));
                        }
                        else if (k_sLowerPrefix.StartsWith(TagTable.GetString(1043)) || k_sLowerPrefix.StartsWith(TagTable.GetString(1060))) {
                            k_oAttachments.Add(k_iId, k_oSerializer);
                        }
                    }
                }
            }

            foreach (TextResource k_oResource in k_oResources.Values) {
                if (k_oAttachments.ContainsKey(k_oResource.Id)) {
                    k_oResource.Attachment = k_oAttachments[k_oResource.Id];
                }
            }
            return k_oResources;
        }

        public void Export(string p_sTargetFile)
        {
            Export(p_sTargetFile, null);
        }

        public void Export(string p_sTargetFile, IEntryRegistry p_oRegistry)
        {
            var k_oArchiver = new ZipArchiver();
            // Built exactly as in ReadIn, so an archive reads back only under the same file name
            // it was written with.
            k_oArchiver.Password = TagTable.GetString(472) + Path.GetFileName(p_sTargetFile);

            // take over the entries of an already existing archive
            if (File.Exists(p_sTargetFile))
            {
                // Existing archive entries are added only where no entry with the same group and
                // key is in memory, so in-memory entries take precedence.
                ImportArchive(p_sTargetFile);
            }

            // A new GUID name makes a collision unlikely; the delete clears one should it exist.
            string k_sTempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            if (Directory.Exists(k_sTempDirectory))
            {
                Directory.Delete(k_sTempDirectory, true);
            }
            Directory.CreateDirectory(k_sTempDirectory);

            if (p_oRegistry != null)
            {
                try
                {
                    // deal with the main text files first
                    if (p_oRegistry.Entries != null)
                    {
                        // Registry texts go into the text group's directory before the group loop
                        // runs, so files from Entries with the same path are written after them.
                        string k_sMainDirectory = Path.Combine(k_sTempDirectory, Globals.cTextContextPropertiesKeyName);
                        Directory.CreateDirectory(k_sMainDirectory);
                        FileHelper.WriteBytes(Path.Combine(k_sMainDirectory, p_oRegistry.Entries.SourceName), p_oRegistry.Entries.Serialize());

                        foreach (var k_oResource in p_oRegistry.EntriesById)
                        {
                            if (k_oResource.Value.Content != null)
                            {
                                FileHelper.WriteBytes(Path.Combine(k_sMainDirectory, k_oResource.Value.Content.SourceName), k_oResource.Value.Content.Serialize());
                            }
                            if (k_oResource.Value.Attachment != null)
                            {
                                FileHelper.WriteBytes(Path.Combine(k_sMainDirectory, k_oResource.Value.Attachment.SourceName), k_oResource.Value.Attachment.Serialize());
                            }
                        }
                        // Set only after every registry file was written; an exception anywhere in
                        // this block is caught and leaves the flag as it was.
                        IdentificationInfo.TextsIncluded = true;
                    }
                }
                catch
                {
                }
            }

            // writing all entries into their group directories
            foreach (string k_sGroup in Entries.Keys)
            {
                string k_sGroupDirectory = Path.Combine(k_sTempDirectory, k_sGroup);
                Directory.CreateDirectory(k_sGroupDirectory);

                foreach (var k_oEntry in Entries[k_sGroup])
                {
                    string k_sFile = Path.Combine(k_sGroupDirectory, k_oEntry.Key);
                    // Appends the extension matching the entry type, because ReadIn finds files by
                    // these extensions; lowering with a fixed culture makes the check independent
                    // of the current culture.
                    if (k_oEntry.Value is AppIdFile
                        && !k_sFile.ToLower(new CultureInfo(TagTable.GetString(1012), false)).EndsWith(TagTable.GetString(1124)))
                    {
                        k_sFile = k_sFile + TagTable.GetString(1124);
                    }
                    else if (k_oEntry.Value is DataSetTextSerializer
                        && !k_sFile.ToLower(new CultureInfo(TagTable.GetString(1012), false)).EndsWith(TagTable.GetString(1133)))
                    {
                        k_sFile = k_sFile + TagTable.GetString(1133);
                    }
                    FileHelper.WriteBytes(k_sFile, k_oEntry.Value.Serialize());
                }
            }

            // adding files to zipFile
            if (SaveIdentificationIdsInfo(k_sTempDirectory))
            {
                string k_sTargetDirectory = Path.GetDirectoryName(p_sTargetFile);
                // GetDirectoryName returns an empty string for a bare file name, in which case no
                // directory is created.
                if (!string.IsNullOrEmpty(k_sTargetDirectory) && !Directory.Exists(k_sTargetDirectory))
                {
                    Directory.CreateDirectory(k_sTargetDirectory);
                }
                k_oArchiver.CompressFolder(p_sTargetFile, k_sTempDirectory);
            }

            // cleaning up temporary directory
            Directory.Delete(k_sTempDirectory, true);
        }

        #region private helper methods

        /// <summary>
        /// Returns true only when the full name ends with the table suffix and the extracted part
        /// parses as an int. The prefix is the extension-free name up to the first separator
        /// character taken from settings. If that character is absent, IndexOf yields -1 and
        /// Substring throws.
        /// </summary>
        private bool ParseResourceName(string p_sSourceName, out string p_sPrefix, out int p_iId) {
            p_iId = 0;
            p_sPrefix = string.Empty;
            string k_sName = Path.GetFileNameWithoutExtension(p_sSourceName);
            if (p_sSourceName.EndsWith(TagTable.GetString(75))) {
                p_sPrefix = k_sName.Substring(0, k_sName.IndexOf((char)SettingsReader.ReadInt(624)));
                string k_sNumber = k_sName.Substring(k_sName.IndexOf((char)SettingsReader.ReadInt(628)), k_sName.Length - k_sName.IndexOf((char)SettingsReader.ReadInt(632)));
                if (int.TryParse(k_sNumber, out p_iId)) {
                    return true;
                }
            }
            return false;
        }

        private void ReadIn(string p_sFile) {
            var k_oArchiver = new ZipArchiver();
            k_oArchiver.Password = TagTable.GetString(472) + Path.GetFileName(p_sFile);

            string k_sTempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            if (Directory.Exists(k_sTempDirectory))
                Directory.Delete(k_sTempDirectory, true);
            Directory.CreateDirectory(k_sTempDirectory);

            // On success the temp directory holds the archive contents; otherwise nothing is
            // loaded and the directory is still deleted.
            if (k_oArchiver.AddFolderToArchive(p_sFile, k_sTempDirectory, true)) {
                // The result is ignored; if the XML is missing or unreadable, IdentificationInfo
                // keeps its current value.
                ReadInVcgID(FileHelper.ReadBytes(Path.Combine(k_sTempDirectory, _cXmlIdentificationFile)));

                // Each directory returned becomes a group named after that directory.
                foreach (DirectoryInfo k_oDirectory in FileHelper.FindDirectories(k_sTempDirectory)) {
                    ushort k_uId = 0;
                    foreach (FileInfo k_oFile in FileHelper.FindFiles(k_oDirectory.FullName, TagTable.GetString(1124), SearchOption.TopDirectoryOnly)) {
                        // Files whose names are not a ushort (0 to 65535) are skipped; the key is
                        // the parsed number's ToString, so a file named 007 becomes key 7.
                        if (ushort.TryParse(k_oFile.Name.Replace(TagTable.GetString(1124), ""), out k_uId)) {
                            AddEntry(k_oDirectory.Name, k_uId.ToString(), new AppIdFile(k_uId, FileHelper.ReadBytes(k_oFile.FullName)));
                        }
                    }
                    foreach (FileInfo k_oFile in FileHelper.FindFiles(k_oDirectory.FullName, TagTable.GetString(1133), SearchOption.TopDirectoryOnly)) {
                        // Keyed by the file name without the extension, while the serializer keeps
                        // the full name as its source name.
                        AddEntry(k_oDirectory.Name, k_oFile.Name.Replace(TagTable.GetString(1133), ""), new DataSetTextSerializer(FileHelper.ReadBytes(k_oFile.FullName), k_oFile.Name));
                    }
                }
            }

            // Runs whether or not extraction succeeded, though an exception thrown earlier skips
            // it.
            Directory.Delete(k_sTempDirectory, true);
        }

        /// <summary>
        /// Any failure while reading the existing archive is caught, so Export continues with the
        /// in-memory entries alone.
        /// </summary>
        private void ImportArchive(string p_sSourceFile) {
            try {
                var k_oSource = new ResourceIndex(p_sSourceFile);
                foreach (string k_sGroup in k_oSource.Entries.Keys) {
                    foreach (string k_sKey in k_oSource.Entries[k_sGroup].Keys) {
                        if (FindEntry(k_sGroup, k_sKey) == null) {
                            AddEntry(k_sGroup, k_sKey, k_oSource.Entries[k_sGroup][k_sKey]);
                        }
                    }
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Logs the exception and returns false on failure; Export only compresses when this
        /// returns true.
        /// </summary>
        private bool SaveIdentificationIdsInfo(string p_sBase) {
            try {
                var xmlFormat = new XmlSerializer(typeof(VCGIdentification));
                var file = new StreamWriter(Path.Combine(p_sBase, _cXmlIdentificationFile));
                xmlFormat.Serialize(file, IdentificationInfo);
                file.Close();
                return true;
            }
            catch (Exception e) {
                XmlLogWriter.getLogWriter().AddErrorMessage(e);
                return false;
            }
        }

        /// <summary>
        /// Returns false on any failure without logging; a partially read file leaves
        /// IdentificationInfo unchanged because the assignment happens only after Deserialize
        /// returns.
        /// </summary>
        private bool ReadInVcgID(byte[] p_oData) {
            try {
                var xmlFormat = new XmlSerializer(typeof(VCGIdentification));
                TextReader file = new StreamReader(new MemoryStream(p_oData));

                IdentificationInfo = (VCGIdentification)xmlFormat.Deserialize(file);
                file.Close();
                return true;
            }
            catch (Exception e) {
                return false;
            }
        }

        #endregion
    }
}
