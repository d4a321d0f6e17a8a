/*
 * Holds the application's Options in memory, loads and saves them as XML, and writes and checks a
 * dated configuration file. LoadSettings replaces the held options only after a file deserializes
 * completely, so a missing or broken file leaves the previous options in place and returns false.
 * ExtractConfiguration copies an embedded resource to disk and stamps a creation date if none is
 * set. CheckConfigurationDate later reads that date and throws when it is missing, unparsable, in
 * the future or at least seven whole days old.
 */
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
                    // The folder is everything before the last backslash, so C:\a\b\opts.xml gives
                    // C:\a\b; a name with no backslash makes Substring throw, which the catch
                    // turns into false.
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
                    // Any failure, including directory creation or serialization, returns false
                    // without logging anything.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Refuses the configuration file when the date it was extracted is missing, in the future or 7 or more days old
        /// </summary>
        public void CheckConfigurationDate()
        {
            if(_options.GeneralOptions.BrandFileCreationDate == null)
            {
                throw new System.Exception(StringLookup.GetString(666));
            }
            if(string.Equals(_options.GeneralOptions.BrandFileCreationDate, string.Empty))
            {
                throw new System.Exception(StringLookup.GetString(666));
            }

            System.DateTime now = System.DateTime.Now;
            System.DateTime datFileDateCreated = default(System.DateTime);
            // Before parsing, the stored value goes through the same StringEncoder.Transform that
            // ExtractConfiguration applies when storing it; TryParse uses the current culture, as
            // DateTime.Now.ToString does there.
            if(!System.DateTime.TryParse(StringEncoder.Transform(_options.GeneralOptions.BrandFileCreationDate), out datFileDateCreated))
            {
                throw new System.Exception(TraceBuffer.FindValue("appconf.bin GeneralOptions does not contain DateTime."));
            }

            if(System.DateTime.Compare(now, datFileDateCreated) < 0)
            {
                throw new System.Exception(TraceBuffer.FindValue("appconf.bin is too old."));
            }

            System.TimeSpan datFileAge = (now - datFileDateCreated);

            // Days counts whole days only, so an age of 6 days 23 hours gives 6 and passes, while
            // exactly 7 days gives 7 and throws.
            if(datFileAge.Days >= 7)
            {
                throw new System.Exception(TraceBuffer.FindValue("appconf.bin is too old."));
            }
        }

        /// <summary>
        /// Writes the embedded configuration to the given folder as appconf.xaml and dates it
        /// </summary>
        public bool ExtractConfiguration(string targetDirectory)
        {
            string fullPath = System.IO.Path.Combine(targetDirectory, AppStartup.XamlConfigurationFileName);

            try
            {
                // If no resource has that name, the stream is null, nothing is written, and the
                // method still returns true.
                System.IO.Stream sourceDataStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(StringLookup.GetString(615));
                if (sourceDataStream != null)
                {
                    using (System.IO.FileStream destinationFileStream = System.IO.File.Create(fullPath))
                    {
                        byte[] bytes = new byte[sourceDataStream.Length];

                        int bytesRead = sourceDataStream.Read(bytes, 0, (int)sourceDataStream.Length);

                        destinationFileStream.Write(bytes, 0, (int)sourceDataStream.Length);

                        // The date is stamped only when none is set, so extracting again keeps the
                        // earlier date and does not restart the seven-day window.
                        if (_options.GeneralOptions.BrandFileCreationDate == null)
                            _options.GeneralOptions.BrandFileCreationDate = StringEncoder.Transform(System.DateTime.Now.ToString());
                    }

                    sourceDataStream.Close();
                }
            }
            catch (System.IO.IOException ex)
            {
                // Only IOException is handled here; other exceptions propagate to the caller. The
                // looked-up text has "Message" replaced with the target path before the exception
                // message is appended.
                Logger.Dispatch(
                    new LogEntry(
                        string.Concat(
                            TraceBuffer.FindValue("Failed to save configuration file to: \"CommonApplicationData\\DRAVEVIO\"").Replace("Message", fullPath),
                            TraceBuffer.Localize(ex.Message)),
                        LogEntry.EventType.Warning));

                return false;
            }

            return true;
        }

        public Options Options
        {
            get 
            {
                // The lock covers only reading the reference; callers get the shared object
                // itself, not a copy.
                lock (_options)
                {
                    return _options;
                }
            }
        }
    }
}
