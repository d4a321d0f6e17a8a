using System.IO;
using System.Xml.Serialization;

namespace ToolUpdater
{
    /// <summary>
    /// The program to update, as the main window hands it to the updater in an XML file
    /// </summary>
    public class Settings
    {
        public string ProcessID;
        public string Name;
        public string Vendor;
        public string BrandID;
        public string Version;
        /// <summary>
        /// Update information file at the update source (a web address or a file path)
        /// </summary>
        public string URL;
        public string Path;
        public bool silent;

        /// <summary>
        /// Write the settings to an XML file
        /// </summary>
        public void XMLFile(string fileName)
        {
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                new XmlSerializer(typeof(Settings)).Serialize(writer, this);
            }
        }
    }
}
