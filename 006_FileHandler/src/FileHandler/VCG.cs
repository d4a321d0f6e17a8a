/*
 * Loads and saves an archive that groups binary tables by folder. Each folder holds .vbn and .vdb
 * files, next to an IdentificationInfo.xml that describes the archive. Loading unzips into a fresh
 * temporary folder, reads the identification XML, then turns each top-level folder's files into
 * VBNFile or VDBFile objects stored under folder name and table name. Saving first merges in any
 * tables from an existing target file that are not already held, then writes the in-memory tables
 * to a temporary folder and zips it. Files is the shared state, filled and read through AddFile
 * and GetFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace FileHandler
{
    public class VCG
    {
        /// <summary>
        /// Counts folder keys, not the tables inside them.
        /// </summary>
        public int FileCount
        {
            get
            { return Files.Count; }
        }

        public VCGIdentification IdentificationInfo { get; set; }

        /// <summary>
        /// Maps folder name, then table name (the file name without its extension), to the parsed
        /// file.
        /// </summary>
        public Dictionary<string, Dictionary<string ,VFile>> Files = new Dictionary<string,Dictionary<string, VFile>>();

        public VCG(string filePath)
        {
            OpenFileFromPath(filePath);
        }

        public VCG(VCGIdentification identification)
        {
            IdentificationInfo = identification;
        }

        /// <summary>
        /// Creates the folder entry on first use. An existing table of the same name is replaced,
        /// so the last add wins.
        /// </summary>
        public void AddFile(string key,string table, VFile file)
        {
            Dictionary<string,VFile> tables = new Dictionary<string, VFile>();
            if (Files.ContainsKey(key))
            {
                tables = Files[key];
            }
            else
            {
                Files.Add(key,tables);
            }

            if (tables.ContainsKey(table))
            {
                tables.Remove(table);
            }

            tables.Add(table,file);
        }
        /// <summary>
        /// Returns null when either the folder or the table is absent.
        /// </summary>
        public VFile GetFile(string key, string table)
        {
            Dictionary<string, VFile> tables = new Dictionary<string, VFile>();
            if (Files.ContainsKey(key))
            {
                tables = Files[key];
            }
            else
            {
                return null;
            }

            if (tables.ContainsKey(table))
            {
                return tables[table];
            }
            return null;
        }

        private void OpenFileFromPath(string fileName)
        {
            Zip zip = new Zip();

            // A new GUID name gives each load its own directory, and the existence check clears
            // any leftover of the same name.
            string tempFolderPath = Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString());
            if (Directory.Exists(tempFolderPath))
                Directory.Delete(tempFolderPath, true);

            Directory.CreateDirectory(tempFolderPath);

            // When UnZip reports failure nothing is loaded, and the temporary folder is still
            // removed below.
            if (zip.UnZip(fileName, tempFolderPath, true))
            {
                DeserializeIdentification(FileReadWrite.ReadFile(Path.Combine(tempFolderPath, m_IdentificationFileName)));

                ushort result = 0;

                foreach (DirectoryInfo folder in FileReadWrite.GetFolders(tempFolderPath))
                {
                    result = 0;
                    // GetFiles searches recursively, so files in nested subfolders are filed under
                    // the top-level folder's name.
                    foreach (System.IO.FileInfo vbnFile in FileReadWrite.GetFiles(folder.FullName, m_VBNExtension))
                    {
                        // Only names that parse as an unsigned 16-bit number are loaded. The
                        // parsed value serves as both the file ID and the table key, so "012.vbn"
                        // is stored as table "12".
                        if (ushort.TryParse(vbnFile.Name.Replace(m_VBNExtension, ""), out result))
                            AddFile(folder.Name, result.ToString(), new VBNFile(result, FileReadWrite.ReadFile(vbnFile.FullName)));
                    }

                    foreach (System.IO.FileInfo vdbFile in FileReadWrite.GetFiles(folder.FullName, m_VDBExtension))
                    {
                        // A VDB table keeps its file name minus the extension as its key.
                        AddFile(folder.Name, vdbFile.Name.Replace(m_VDBExtension, ""), new VDBFile(FileReadWrite.ReadFile(vdbFile.FullName)));
                    }
                }
            }

            Directory.Delete(tempFolderPath, true);
        }

        /// <summary>
        /// The order matters: old tables are merged in before writing, every held table is then
        /// written, and the archive is created only if the identification XML was written.
        /// </summary>
        public void SaveFileToPath(string fileName)
        {
            Zip zip = new Zip();

            if (File.Exists(fileName))
            {
                // Tables already in memory take priority; only missing folder/table pairs are
                // copied from the existing file.
                LoadOldTables(fileName);
            }

            string tempFolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            if (Directory.Exists(tempFolderPath))
                Directory.Delete(tempFolderPath, true);

            Directory.CreateDirectory(tempFolderPath);

            string folderInTemp;

            foreach (string key in Files.Keys)
            {
                folderInTemp = Path.Combine(tempFolderPath, key);
                Directory.CreateDirectory(folderInTemp);

                foreach (KeyValuePair<string, VFile> file in Files[key])
                {
                    // Only VBNFile and VDBFile entries are written; other VFile types are skipped.
                    if (file.Value is VBNFile)
                        FileReadWrite.SaveFile(Path.Combine(folderInTemp, file.Key + m_VBNExtension), file.Value.GetAsBinary());

                    if (file.Value is VDBFile)
                        FileReadWrite.SaveFile(Path.Combine(folderInTemp, file.Key + m_VDBExtension), file.Value.GetAsBinary());
                }
            }

            if (SerializeIdentification(tempFolderPath))
            {
                // Creates the target's parent directory when fileName includes one.
                if (Path.GetDirectoryName(fileName) != "" && !Directory.Exists(Path.GetDirectoryName(fileName)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                }
                
                zip.CreateZip(fileName, tempFolderPath);
            }
            Directory.Delete(tempFolderPath, true);
        }

        /// <summary>
        /// Any exception while reading the existing file is swallowed, so an unreadable target adds
        /// no tables and saving goes on.
        /// </summary>
        private void LoadOldTables(string filePath)
        {
            try
            {
                VCG oldFile = new VCG(filePath);
                foreach (string key in oldFile.Files.Keys)
                {
                    foreach (string table in oldFile.Files[key].Keys)
                    {
                        if (GetFile(key, table) == null)
                        {
                            AddFile(key, table, oldFile.Files[key][table]);
                        }
                    }
                }
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// On any error this prints the message and returns false, which makes SaveFileToPath skip
        /// creating the archive.
        /// </summary>
        private bool SerializeIdentification(string path)
        {
            try
            {
                XmlSerializer xSerializer = new XmlSerializer(typeof(VCGIdentification));
                TextWriter writer = new StreamWriter(Path.Combine(path, m_IdentificationFileName));

                xSerializer.Serialize(writer, IdentificationInfo);
                writer.Close();
                return true;
            }
            catch (Exception s)
            {
                Console.WriteLine(s.Message);
                return false;
            }
        }

        /// <summary>
        /// DTDs are prohibited and no resolver is set for external resources. On failure
        /// IdentificationInfo keeps its previous value and false is returned.
        /// </summary>
        private bool DeserializeIdentification(byte[] file)
        {
            try
            {
                XmlSerializer xSerializer = new XmlSerializer(typeof(VCGIdentification));
                TextReader reader = new StreamReader(new MemoryStream(file));
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                XmlReader xmlReader = XmlReader.Create(reader, settings);
                IdentificationInfo = (VCGIdentification)xSerializer.Deserialize(xmlReader);

                xmlReader.Close();
                reader.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        private const string m_VDBExtension = ".vdb";
        private const string m_VBNExtension = ".vbn";

        private const string m_IdentificationFileName = "IdentificationInfo.xml";
    }
}
