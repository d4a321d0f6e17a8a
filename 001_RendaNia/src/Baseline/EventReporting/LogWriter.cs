/*
 * Writes event logs as text files in one of two modes, and each mode runs entirely inside a
 * constructor that opens, writes and closes the writer. The full-log constructor overwrites its
 * target with a UTF-8 header of counts and user selections, then the filtered events from
 * EventStorage.Events. The single-event constructor either starts a new file with a debug header
 * or appends one line to an existing path. GetPath resolves the target: an empty path yields a
 * timestamped file in a Log folder beside the executing assembly, and that path is written back to
 * EventStorage.LogPath.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Collections;
using System.Reflection;
using System;

namespace RendaNia.EventReporting
{
    internal class LogWriter
    {
        private TextWriter tw;
        private string m_path       = string.Empty;
        /// <summary>
        /// Only the full-log constructor sets this, so single-event debug headers show "N/A".
        /// </summary>
        private string m_name       = "N/A";

        public LogWriter(string path, CALRILIOEvent newEvent)
        {
            m_path = path;

            // With no path yet, a new file with a debug header is created. GetPath then records
            // its location, so the next event takes the append branch.
            if (m_path.Equals(string.Empty))
            {
                string date = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
                ArrayList debugInfo = WriteDebugInfo(date);
                InitializeWriter(debugInfo);
            }
            else
            {
                // Opens the existing path for appending, so earlier lines are kept.
                OpenFile();
            }
            LogEvent(newEvent);
            tw.Close();
        }

        public LogWriter(bool saveErrors, bool saveWarnings, bool saveMessages, bool saveSessionLoads,
            bool saveSessionUserActions, string path, string applicationName)
        {
            m_path = path;
            m_name = applicationName;
            string date = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
            ArrayList logInfo = WriteLogInfo(saveErrors, saveWarnings, saveMessages, 
                saveSessionLoads, saveSessionUserActions, date);

            InitializeWriter(logInfo);
            WriteLogToFile(saveErrors, saveWarnings, saveMessages, saveSessionLoads, 
                saveSessionUserActions, EventStorage.Events);
            tw.Close();
        }

        private void InitializeWriter(ArrayList info)
        {
            // append is false, so any existing file at the path is overwritten before the header
            // lines are written.
            tw = new StreamWriter(GetPath(), false, System.Text.Encoding.UTF8);
            foreach (string s in info)
                tw.WriteLine(s);
        }

        private void OpenFile()
        {
            tw = new StreamWriter(GetPath(), true);
        }

        private ArrayList WriteLogInfo(bool saveErrors, bool saveWarnings, bool saveMessages, 
            bool saveSessionLoads, bool saveSessionUserActions, string date)
        {
            ArrayList log = new ArrayList();
            log.Add("Application name: " + m_name);
            log.Add("");
            log.Add("Date: " + date);
            log.Add("");
            log.Add("Operating system: " + Environment.OSVersion.VersionString);
            log.Add("");
            log.Add("");
            log.Add("---------------------------------------------");
            log.Add("");
            log.Add("Error log:");
            log.Add("");
            // Counts come from EventStorage and cover all stored events of that type. Only the
            // selected types get a count line.
            if (saveErrors)
            {
                log.Add("Errors: " + EventStorage.ErrorCount.ToString());
            }
            if (saveWarnings)
            {
                log.Add("Warnings: " + EventStorage.WarningCount.ToString());
            }
            if (saveMessages)
            {
                log.Add("Messages: " + EventStorage.InfoCount.ToString());
            }
            if (saveSessionLoads)
            {
                log.Add("Session loads: " + EventStorage.SessionLoadCount.ToString());
            }
            if (saveSessionUserActions)
            {
                log.Add("Session user actions: " + EventStorage.SessionUserActionCount.ToString());
            }
            
            log.Add("");   
            
            // Only errors, warnings and messages count as a selection here. For example, errors
            // and messages on with warnings off gives count 2 and the line "...items were logged:
            // Errors, Messages". With all three on, a blank line is written instead.
            if (!saveErrors || !saveWarnings || !saveMessages)
            {
                string temp = string.Empty;
                int count = 0;
                if (saveErrors)
                    count++;
                if (saveWarnings)
                    count++;
                if (saveMessages)
                    count++;
                if (count > 1)
                {
                    temp = "User selection applied. Only following items were logged: ";
                }
                else
                {
                    temp = "User selection applied. Only following item was logged: ";
                }

                string userSelections = string.Empty;

                if (saveErrors)
                {
                    userSelections += "Errors";
                }
                if (saveWarnings)
                {
                    if (userSelections.Equals(string.Empty))
                        userSelections += "Warnings";
                    else
                        userSelections += ", Warnings";
                }
                if (saveMessages)
                {
                    if (userSelections.Equals(string.Empty))
                        userSelections += "Messages";
                    else
                        userSelections += ", Messages";
                }

                log.Add(temp + userSelections);
            }
            else
            {
                log.Add("");
            }


            log.Add("");
         
            return log;
        }

        private ArrayList WriteDebugInfo(string date)
        {
            // Same header layout as WriteLogInfo, but it ends with "Debug messages:" instead of
            // counts.
            ArrayList debugInfo = new ArrayList()
            {
                "Application name: " + m_name, "", "Date: " + date, "", "Operating system: " + Environment.OSVersion.VersionString, "", "", "---------------------------------------------", "", "Debug messages:", "", ""
            };
            return debugInfo;
        }

        private void WriteLogToFile(bool saveErrors, bool saveWarnings, bool saveMessages, 
            bool saveSessionLoads, bool saveSessionUserActions, List<CALRILIOEvent> list)
        {
            string line = string.Empty;
            bool doLog = false;
            // Events are written in stored order, each as "[Timestamp] DriveName Type: Message",
            // for example "[<time>] <drive> Error: <text>".
            for (int i = 0; i < list.Count; i++)
            {
                CALRILIOEvent entry = list[i];
                if (entry.Type == CALRILIOEvent.EventType.Error)
                {
                    if (saveErrors)
                        doLog = true;
                    else
                        doLog = false;
                }
                else if (entry.Type == CALRILIOEvent.EventType.Warning)
                {
                    if (saveWarnings)
                        doLog = true;
                    else
                        doLog = false;
                }
                else if (entry.Type == CALRILIOEvent.EventType.Message)
                {
                    if (saveMessages)
                        doLog = true;
                    else
                        doLog = false;
                }
                else if (entry.Type == CALRILIOEvent.EventType.SessionLoad)
                {
                    if (saveSessionLoads)
                        doLog = true;
                    else
                        doLog = false;
                }
                else if (entry.Type == CALRILIOEvent.EventType.SessionUserAction)
                {
                    if (saveSessionUserActions)
                        doLog = true;
                    else
                        doLog = false;
                }

                if (doLog)
                {
                    line = "[" + entry.Timestamp + "] ";
                    line = line + entry.DriveName + " ";
                    line = line + entry.Type.ToString() + ": ";
                    line += entry.Message;
                    tw.WriteLine(line);
                }
            }
        }

        /// <summary>
        /// Single-event lines leave out the drive name, unlike the lines in the full log.
        /// </summary>
        private void LogEvent(CALRILIOEvent newEvent)
        {
            string line = string.Empty;
            line = "[" + newEvent.Timestamp + "] ";
            line = line + newEvent.Type.ToString() + ": ";
            line += newEvent.Message;
            tw.WriteLine(line);
        }

        private string GetPath()
        {
            if (m_path.Equals(string.Empty))
            {
                // Underscores replace the colons of the header date format, because ':' is not
                // allowed in Windows file names.
                string time = DateTime.Now.ToString("dd_MM_yyyy HH_mm_ss");

                // The Log folder sits in the directory of the executing assembly's first module
                // and is created when missing.
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                path += "\\Log";

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                string fileName = "ErrorLog " + time + ".txt";

                path = path + "\\" + fileName;

                // Storing the path makes later EventStorage.LogEvent calls append to this file
                // instead of creating a new one.
                EventStorage.LogPath = path;

                return path;
            }
            else
            {
                // A bare file name gets a directory part so the split below finds one: "log.txt"
                // becomes ".\log.txt" with directory ".", while "C:\logs\a.txt" gives "C:\logs".
                if (!m_path.Contains("\\"))
                    m_path = ".\\" + m_path;

                int index = m_path.LastIndexOf("\\");
                string directory = m_path.Substring(0, index);

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                return m_path;
            }
        }
    }
}
