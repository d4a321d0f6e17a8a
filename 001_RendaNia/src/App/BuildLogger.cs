/*
 * Writes a log file in one pass at construction. Each constructor picks the target path, opens a
 * StreamWriter in the logfile field, writes a block of header lines and then log entries, and
 * closes the writer before returning. WriteFooter builds the header lines as an ArrayList, and
 * WriteHeader opens the file and writes them. GetLogPath resolves the path and creates the folder
 * it needs, using a timestamped file beside the executing assembly when no directory is given.
 * Entry lines and counts come from the shared Logger lists and counters, while flags, loop bounds
 * and append modes come from ConfigReader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Text;

namespace App
{
    internal class FileLogger
    {
        /// <summary>
        /// Assigned by WriteHeader or CreateLogDirectory and closed at the end of every
        /// constructor, so it is open only while a constructor runs.
        /// </summary>
        TextWriter logfile;
        /// <summary>
        /// Empty means no path was given, and GetLogPath then builds a timestamped path itself;
        /// GetLogPath may also rewrite this field by adding a prefix.
        /// </summary>
        string logDirectory = string.Empty;
        /// <summary>
        /// Shown on the first header line; the constructor that takes a path and one entry keeps
        /// this looked-up default.
        /// </summary>
        string logFile = ResourceLookup.GetString(33991);
        public FileLogger(string logpath, LogEntry logEntry)
        {
            logDirectory = logpath;   
            // With no path, the header goes through WriteHeader, which opens the file as ASCII.
            // With a path, the file is opened with no header and only the single entry follows.
            if (String.Equals(logDirectory, String.Empty))
            {
                String detTimeNow = DateTime.Now.ToString(ResourceLookup.GetString(33998));
                // The timestamp is taken once here and passed in, so the header shows the time
                // this logger was built.
                WriteHeader(WriteFooter(detTimeNow));
            }
            else
            {
                CreateLogDirectory();
            }
            WriteInitialMessage(logEntry);
            logfile.Close();
        }
        public FileLogger(bool showError, bool showWarnings, bool showMessage, string logpath, string logName)
        {
            logDirectory = String.Empty;
            logFile = ResourceLookup.GetString(33991);
            // The first assignments to both fields are replaced at once by the arguments; an empty
            // logpath still leads to an auto-named file in GetLogPath.
            logDirectory = logpath;
            logFile = logName;
            string detTimeNow = DateTime.Now.ToString(ResourceLookup.GetString(33998));
            // Errors, warnings and messages follow the caller's flags, while the four session
            // summaries are switched by configuration. The header must be written first because
            // WriteHeader is what opens logfile for LogMessages.
            WriteHeader(WriteFooter(showError, showWarnings, showMessage, ConfigReader.GetInt(1924) != 0, ConfigReader.GetInt(1928) != 0, ConfigReader.GetInt(1932) != 0, ConfigReader.GetInt(1936) != 0, detTimeNow));
            // Only Logger.Entries are written here, filtered by the same three flags used for the
            // header.
            LogMessages(showError, showWarnings, showMessage, Logger.Entries);
            logfile.Close();
        }
        public FileLogger(string logpath, string logName)
        {
            logDirectory = String.Empty;
            logFile = ResourceLookup.GetString(33991);
            logDirectory = logpath;
            logFile = logName;
            string detTimeNow = DateTime.Now.ToString(ResourceLookup.GetString(33998));
            // Here all seven header switches come from configuration, and every entry in
            // Logger.AllEntries is written with no type filter.
            WriteHeader(WriteFooter(ConfigReader.GetInt(1940) != 0, ConfigReader.GetInt(1944) != 0, ConfigReader.GetInt(1948) != 0, ConfigReader.GetInt(1952) != 0, ConfigReader.GetInt(1956) != 0, ConfigReader.GetInt(1960) != 0, ConfigReader.GetInt(1964) != 0, detTimeNow));
            LogMessages(Logger.AllEntries);
            logfile.Close();
        }
        /// <summary>
        /// Opens the file at GetLogPath in ASCII, appending or overwriting according to a
        /// configured flag, then writes each prepared line. The writer stays open for the caller to
        /// add entries and close.
        /// </summary>
        private void WriteHeader(ArrayList Events)
        {
            logfile = new StreamWriter(GetLogPath(), ConfigReader.GetInt(1852) != 0, Encoding.ASCII);
            foreach (string line in Events)
            {

                logfile.WriteLine(line);
            }

        }

        
        /// <summary>
        /// Opens the file at GetLogPath with the StreamWriter default encoding and a separately
        /// configured append flag; the folder itself is created inside GetLogPath.
        /// </summary>
        private void CreateLogDirectory()
        {
            logfile = new StreamWriter(GetLogPath(), ConfigReader.GetInt(1856) != 0);
        }

        /// <summary>
        /// Builds header lines rather than writing them: file name, time, current Windows user and
        /// two fixed titles, then one count line per enabled flag, then a line describing which
        /// entry types are left out.
        /// </summary>
        private ArrayList WriteFooter(bool showError, bool showWarnings, bool showMessage, bool showLoadSummary, bool showUserActionSummary, bool showDebugSummary, bool showTimingSummary, string detTimeNow)
        {
            ArrayList Events = new ArrayList();
            Events.Add(ResourceLookup.GetString(33169) + logFile);
            Events.Add(string.Empty);
            Events.Add(ResourceLookup.GetString(33206) + detTimeNow);
            Events.Add(string.Empty);
            Events.Add(ResourceLookup.GetString(33219) + WindowsIdentity.GetCurrent().Name);
            Events.Add(string.Empty);
            Events.Add(string.Empty);
            Events.Add(ResourceLookup.GetString(33256));
            Events.Add(string.Empty);
            Events.Add(ResourceLookup.GetString(33347));
            Events.Add(string.Empty);
            if (showError)
            {
                int errorCount = Logger.ErrorCount;
                Events.Add(ResourceLookup.GetString(33368) + errorCount.ToString());
            }
            if (showWarnings)
            {
                int warningCount = Logger.WarningCount;
                Events.Add(ResourceLookup.GetString(33385) + warningCount.ToString());
            }
            if (showMessage)
            {
                int messageCount = Logger.MessageCount;
                Events.Add(ResourceLookup.GetString(33406) + messageCount.ToString());
            }
            if (showLoadSummary)
            {
                int loadCount = Logger.SessionLoadCount;
                Events.Add(ResourceLookup.GetString(33427) + loadCount.ToString());
            }
            if (showUserActionSummary)
            {
                int userActionCount = Logger.SessionUserActionCount;
                Events.Add(ResourceLookup.GetString(33458) + userActionCount.ToString());
            }
            if (showDebugSummary)
            {
                int debugCount = Logger.SessionDebugCount;
                Events.Add(ResourceLookup.GetString(33503) + debugCount.ToString());
            }
            if (showTimingSummary)
            {
                int timingCount = Logger.SessionTimingCount;
                Events.Add(ResourceLookup.GetString(33552) + timingCount.ToString());
            }
            Events.Add(string.Empty);
            // The filter line is composed only when at least one of the three types is hidden;
            // when all three are shown, a blank line takes its place.
            if (!showError || !showWarnings || !showMessage)
            {
                String record = string.Empty;
                // A configured base plus a configured weight for each shown type is compared with
                // a configured limit to pick one of two looked-up lead-ins for the filter line.
                int selectedMessage = ConfigReader.GetInt(1860);
                if (showError) { selectedMessage += ConfigReader.GetInt(1864); }
                if (showWarnings) { selectedMessage += ConfigReader.GetInt(1868); }
                if (showMessage) { selectedMessage += ConfigReader.GetInt(1872); }
                if (selectedMessage > ConfigReader.GetInt(1876))
                {
                    record = ResourceLookup.GetString(33603);
                }
                else
                {
                    record = ResourceLookup.GetString(33720);
                }
                String selection = string.Empty;
                // The first shown type gets its plain label and each later one a joining variant.
                // With errors hidden and both others shown, the text is the plain warning label
                // followed by the joining message label.
                if (showError)
                {
                    selection = selection + ResourceLookup.GetString(32619);
                }
                if (showWarnings)
                {
                    if (String.Equals(selection, String.Empty))
                    {
                        selection = selection + ResourceLookup.GetString(32632);
                    }
                    else
                    {
                        selection = selection + ResourceLookup.GetString(33833);
                    }
                }
                if (showMessage)
                {
                    if (String.Equals(selection, String.Empty))
                    {
                        selection = selection + ResourceLookup.GetString(32664);
                    }
                    else
                    {
                        selection = selection + ResourceLookup.GetString(33854);
                    }
                }
                Events.Add(record + selection);
            }
            else
            {
                Events.Add(string.Empty);
            }
            Events.Add(string.Empty);
            return Events;
        }
        /// <summary>
        /// Short header for the single-entry log, with the same identity lines as the full version
        /// but one fixed title in place of counts and filter text.
        /// </summary>
        private ArrayList WriteFooter(string detTimeNow)
        {
            ArrayList Events = new ArrayList();
            Events.Add(ResourceLookup.GetString(33169) + logFile);
            Events.Add(string.Empty);
            Events.Add(ResourceLookup.GetString(33206) + detTimeNow);
            Events.Add(string.Empty);
            Events.Add(ResourceLookup.GetString(33219) + WindowsIdentity.GetCurrent().Name);
            Events.Add(string.Empty);
            Events.Add(string.Empty);
            Events.Add(ResourceLookup.GetString(33256));
            Events.Add(string.Empty);
            Events.Add(ResourceLookup.GetString(33875));
            Events.Add(string.Empty);
            Events.Add(string.Empty);
            return Events;
        }
        /// <summary>
        /// Writes one line per selected entry as time, drive name, type and message, joined by
        /// looked-up separators. The loop start and step come from configuration.
        /// </summary>
        private void LogMessages(bool showError, bool showWarnings, bool showMessage, List<LogEntry> entries)
        {
            string output = string.Empty;
            bool addMessage = ConfigReader.GetInt(1880) != 0;
            for (int index = ConfigReader.GetInt(1884); index < entries.Count; index = index + ConfigReader.GetInt(1904))
            {
                LogEntry entry = entries[index];
                // The flag is reset for each entry to a configured default, and a shown type may
                // then replace it with its own configured value; types outside the three cases
                // keep the default.
                addMessage = ConfigReader.GetInt(1888) != 0;
                switch (entry.Type)
                {
                    case LogEntry.EventType.Error:
                        if (showError) { addMessage = ConfigReader.GetInt(1892) != 0; }
                        break;
                    case LogEntry.EventType.Warning:
                        if (showWarnings) { addMessage = ConfigReader.GetInt(1896) != 0; }
                        break;
                    case LogEntry.EventType.Message:
                        if (showMessage) { addMessage = ConfigReader.GetInt(1900) != 0; }
                        break;
                }
                if (addMessage)
                {
                    output = ResourceLookup.GetString(33906) + entry.Time + ResourceLookup.GetString(33909);
                    output = output + entry.DriveName + ResourceLookup.GetString(3873);
                    output = output + entry.Type.ToString() + ResourceLookup.GetString(33914);
                    output = output + entry.Message;
                    logfile.WriteLine(output);
                }
            }
        }
        /// <summary>
        /// Uses the same line format as the filtered version but with no type check, and with its
        /// own configured loop start and step.
        /// </summary>
        private void LogMessages(List<LogEntry> entries)
        {
            string output = string.Empty;
            for (int index = ConfigReader.GetInt(1908); index < entries.Count; index = index + ConfigReader.GetInt(1912))
            {
                LogEntry entry = entries[index];
                output = ResourceLookup.GetString(33906) + entry.Time + ResourceLookup.GetString(33909);
                output = output + entry.DriveName + ResourceLookup.GetString(3873);
                output = output + entry.Type.ToString() + ResourceLookup.GetString(33914);
                output = output + entry.Message;
                logfile.WriteLine(output);
            }
        }
        
        /// <summary>
        /// Formats the one entry like LogMessages but without the drive name.
        /// </summary>
        private void WriteInitialMessage(LogEntry logEntry)
        {
            String record = string.Empty;
            record = ResourceLookup.GetString(33906) + logEntry.Time + ResourceLookup.GetString(33909);
            record = record + logEntry.Type.ToString() + ResourceLookup.GetString(33914);
            record = record + logEntry.Message;
            logfile.WriteLine(record);
        }
        /// <summary>
        /// Resolves where the log goes and creates the needed folder first, so the StreamWriter can
        /// open the file.
        /// </summary>
        private string GetLogPath()
        {
            // Without a path, the file goes in a looked-up subfolder of the directory holding a
            // module of the running assembly. It is named from a prefix, the current time and a
            // suffix, and the full path is also stored in Logger.Source.
            if (String.Equals(logDirectory, String.Empty))
            {
                string detTimeNow = DateTime.Now.ToString(ResourceLookup.GetString(33919));
                string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[ConfigReader.GetInt(1916)].FullyQualifiedName);
                directory = directory + ResourceLookup.GetString(33958);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                string fileName = ResourceLookup.GetString(33967) + detTimeNow + ResourceLookup.GetString(30428);
                directory = directory + ResourceLookup.GetString(3501) + fileName;
                Logger.Source = directory;
                return directory;
            }
            // A path lacking the separator string gets a looked-up prefix. The field keeps that
            // change, so later calls return the prefixed path.
            if (!logDirectory.Contains(ResourceLookup.GetString(3501)))
            {
                logDirectory = ResourceLookup.GetString(33986) + logDirectory;
            }
            // Everything before the last separator is taken as the folder and created when
            // missing; the full file path is what gets returned.
            int lastSeparator = logDirectory.LastIndexOf(ResourceLookup.GetString(3501));
            string directoryPath = logDirectory.Substring(ConfigReader.GetInt(1920), lastSeparator);
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
            return logDirectory;
        }
    }
}
