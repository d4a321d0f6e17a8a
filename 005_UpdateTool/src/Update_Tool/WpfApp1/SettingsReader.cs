using System.IO;
using System.Xml.Serialization;
using ToolUpdater;

namespace App.Setup
{
    public static class SettingsReader
    {
        /// <summary>
        /// Read the settings file written by the main window (Settings.XMLFile)
        /// </summary>
        public static Settings LoadSettings(string fileName)
        {
            using (StreamReader reader = new StreamReader(fileName))
            {
                return (Settings)new XmlSerializer(typeof(Settings)).Deserialize(reader);
            }
        }
    }
}
