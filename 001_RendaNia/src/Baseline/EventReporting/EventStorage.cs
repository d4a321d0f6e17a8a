/*
 * Holds the application's event list and per-type counters as static state shared by every caller.
 * AddEvent stores an event and raises EventAdded; Report only raises ReportEvent without storing
 * anything; AddAndReport does both. LogWriter reads Events and the counters to write a full log.
 * When LogWriter generates a default file it sets LogPath, so later LogEvent calls append to that
 * same file.
 */
using System.Collections.Generic;
using System.Threading;
using System;

namespace RendaNia.EventReporting
{
    public static class EventStorage
    {
        private static List<CALRILIOEvent> m_Events                  = null;
        private static int m_ErrorCount                         = 0;
        private static int m_WarningCount                       = 0;
        private static int m_InfoCount                          = 0;
        private static int m_sessionLoadCount                   = 0;
        private static int m_sessionUserActionCount             = 0;
        private static string m_logPath                         = string.Empty;
        /// <summary>
        /// When true, events whose message contains the thread-abort text are stored as
        /// SessionUserAction, so they are counted there rather than under their own type.
        /// </summary>
        public static bool HideThreadingExceptions              = true;
        #region GUI Events

        public static event ReportNowEvent ReportEvent;

        public static event EventAdded EventAdded;
        #endregion

        #region Ctor and methods
        static EventStorage()
        {
            m_Events = new List<CALRILIOEvent>();
        }

        /// <summary>
        /// A null event is ignored. Counting, adding and raising EventAdded all happen inside a
        /// lock on the list, so handlers run while the lock is held.
        /// </summary>
        public static void AddEvent(CALRILIOEvent newEvent)
        {
            if (newEvent != null)
            {
                if (HideThreadingExceptions)
                {
                    if (newEvent.Message.Contains("Thread was being aborted."))
                    {
                        // Only the local reference is replaced, so AddAndReport still passes the
                        // caller's original event, with its original type, to Report.
                        newEvent = new CALRILIOEvent(newEvent.Message, newEvent.DriveName, 
                        CALRILIOEvent.EventType.SessionUserAction);
                    }
                }

                lock (m_Events)
                {
                    if (newEvent.Type == CALRILIOEvent.EventType.Error)
                    {
                        m_ErrorCount++;
                    }

                    if (newEvent.Type == CALRILIOEvent.EventType.Message)
                    {
                        m_InfoCount++;
                    }

                    if (newEvent.Type == CALRILIOEvent.EventType.Warning)
                    {
                        m_WarningCount++;
                    }

                    if (newEvent.Type == CALRILIOEvent.EventType.SessionLoad)
                    {
                        m_sessionLoadCount++;
                    }

                    if (newEvent.Type == CALRILIOEvent.EventType.SessionUserAction)
                    {
                        m_sessionUserActionCount++;
                    }

                    m_Events.Add(newEvent);
                    // Each stored event is pointed at the shared list it now belongs to.
                    newEvent.Parent = m_Events;

                    if (EventStorage.EventAdded != null)
                    {
                        EventStorage.EventAdded(newEvent);
                    }
                }
            }
        }

        public static void Report(CALRILIOEvent newEvent)
        {
            if (newEvent != null)
            {
                if (EventStorage.ReportEvent != null)
                {
                    EventStorage.ReportEvent(newEvent);
                }
            }
        }
        
        public static void AddAndReport(CALRILIOEvent newEvent)
        {
            AddEvent(newEvent);
            Report(newEvent);
        }
        
        /// <summary>
        /// Resets every counter and empties the list without taking the lock that AddEvent uses.
        /// </summary>
        public static void ClearEvents()
        {
            m_ErrorCount = 0;
            m_WarningCount = 0;
            m_InfoCount = 0;
            m_sessionLoadCount = 0;
            m_sessionUserActionCount = 0;
            m_Events.Clear();
        }
        
        public static void WriteLogFile(bool saveErrors, bool saveWarnings, bool saveMessages, string path, string applicationName)
        {
            // The LogWriter constructor opens, writes and closes the file itself. This overload
            // leaves out session loads and user actions.
            LogWriter writer = new LogWriter(saveErrors, saveWarnings, saveMessages, false, false, path, applicationName);
        }

        public static void WriteLogFile(bool saveErrors, bool saveWarnings, bool saveMessages, 
            bool saveSessionLoads, bool saveSessionUserActions, string path, string applicationName)
        {
            LogWriter writer = new LogWriter(saveErrors, saveWarnings, saveMessages, saveSessionLoads, 
                saveSessionUserActions, path, applicationName);
        }

        /// <summary>
        /// While LogPath is empty, LogWriter starts a new timestamped file and stores its path
        /// here, so later events append to that file.
        /// </summary>
        public static void LogEvent(CALRILIOEvent newEvent)
        {
            if (newEvent != null)
            {
                LogWriter writer = new LogWriter(m_logPath, newEvent);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the live list, not a copy; code that iterates it does not hold the lock used by
        /// AddEvent.
        /// </summary>
        public static List<CALRILIOEvent> Events
        {
            get { return m_Events; }
        }

        public static int ErrorCount
        {
            get { return m_ErrorCount; }
        }

        public static int WarningCount
        {
            get { return m_WarningCount; }
        }

        public static int InfoCount
        {
            get { return m_InfoCount; }
        }

        public static int SessionLoadCount
        {
            get { return m_sessionLoadCount; }
        }

        public static int SessionUserActionCount
        {
            get { return m_sessionUserActionCount; }
        }

        public static string LogPath
        {
            set { m_logPath = value; }
        }

        #endregion
    }
}
