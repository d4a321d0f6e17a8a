using System;
using System.IO;
using System.Xml.Serialization;

using SUT;
using SUT.Properties;
using SUT.Settings;

namespace App
{
    internal class SettingsManager
    {
        private SUT.Settings.Options _options;
        public SettingsManager()
        {
            _options = new SUT.Settings.Options(true);
        } 
 
        public bool LoadSettings(string fileName)
        {
            Options options;
            try
            {
                if (File.Exists(fileName))
                {
                    XmlSerializer x = new XmlSerializer(typeof(Options));
                    using (TextReader r = new StreamReader(fileName))
                    {
                        options = (Options)x.Deserialize(r);
                    }
                }
                else
                {
                    Logger.Dispatch(new LogEntry(Resources.OptionsFileDoesntExist, LogEntry.EventType.Error));
                    return false;
                }
            }
            catch(Exception e)
            {
                Logger.Dispatch(new LogEntry(Resources.ErrLoadingOptions + e.Message, LogEntry.EventType.Error));
                return false;
            }

            lock (_options)
            {
                _options = options;
            }

            return true;
        }

        public bool SaveSettings(string fileName)
        {
            lock (_options)
            {
                try
                {
                    string directoryName = fileName.Substring(0, 
                                                   fileName.LastIndexOf('\\'));
                    if (!Directory.Exists(directoryName))
                    {
                        DirectoryInfo directoryInfo = Directory.CreateDirectory(directoryName);
                    }

                    XmlSerializer x = new XmlSerializer(typeof(Options));
                    using (TextWriter writer = new StreamWriter(fileName))
                    {
                        x.Serialize(writer, _options);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        public Options Options
        {
            get 
            {
                lock (_options)
                {
                    return _options;
                }
            }
        }
    }
}
