using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Xml.XPath;

namespace App {
	public static class Logger {
        private static List<LogEntry> sessionEntries = new List<LogEntry>();
        private static List<LogEntry> entries = new List<LogEntry>();

        /// <summary>
        /// These counters start from configured values, not zero.
        /// </summary>
        private static int errorCount = ConfigReader.Read(1832);
        private static int warningCount = ConfigReader.Read(1836);
        private static int messageCount = ConfigReader.Read(1840);
        private static int sessionLoadCount = ConfigReader.Read(1844);
		private static int sessionUserActionCount = ConfigReader.Read(1848);
        /// <summary>
        /// Unlike the counters above, these two start at zero.
        /// </summary>
        private static int sessionDebugCount;
        private static int sessionTimingCount;

		private static string logFileName = string.Empty;

		public static bool HideThreadingExceptions = ConfigReader.Read(1828) != 0;

		public static event ProgressReportHandler EntryAdded {
			// On a static member, Synchronized locks on the type, so concurrent subscribes and
			// unsubscribes do not drop each other's handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { entryAddedHandlers = (ProgressReportHandler) Delegate.Combine(entryAddedHandlers, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { entryAddedHandlers = (ProgressReportHandler) Delegate.Remove(entryAddedHandlers, value); }
		}
		private static ProgressReportHandler entryAddedHandlers;
		public static event StatusReportHandler AuditRecorded {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { auditRecordedHandlers = (StatusReportHandler) Delegate.Combine(auditRecordedHandlers, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { auditRecordedHandlers = (StatusReportHandler) Delegate.Remove(auditRecordedHandlers, value); }
		}
		private static StatusReportHandler auditRecordedHandlers;

		public static void Dispatch(LogEntry entry) {
			if (entry != null) {
				if (HideThreadingExceptions) {
					// With HideThreadingExceptions set, an entry whose message contains this
					// resource text is rebuilt with a type read from configuration. The switch
					// below then counts and stores it under that type. Only the message and drive
					// name carry over.
					if (entry.Message.Contains(ResourceLookup.GetString(33118))) {
						entry = new LogEntry(entry.Message, entry.DriveName, (LogEntry.EventType) ConfigReader.Read(1784));
					}
				}

				// maintain a count of the different message types that we receive
				switch (entry.Type) {
					case LogEntry.EventType.Error:
						// The step added to each counter comes from configuration, not a fixed
						// one.
						errorCount += ConfigReader.Read(1788);
						AddEntry(entry);
						break;

					case LogEntry.EventType.Message:
						messageCount += ConfigReader.Read(1792);
						AddEntry(entry);
						break;

					case LogEntry.EventType.Warning:
						warningCount += ConfigReader.Read(1796);
						AddEntry(entry);
						break;

					case LogEntry.EventType.SessionLoad:
						sessionLoadCount += ConfigReader.Read(1800);
						AddSessionEntry(entry);
						break;

					case LogEntry.EventType.SessionUserAction:
						sessionUserActionCount += ConfigReader.Read(1804);
						AddSessionEntry(entry);
						break;

					case LogEntry.EventType.SessionDebug:
						sessionDebugCount += ConfigReader.Read(1808);
						AddSessionEntry(entry);
						break;

					case LogEntry.EventType.SessionTiming:
						sessionTimingCount += ConfigReader.Read(1812);
						AddSessionEntry(entry);
						break;

					default:
						break;
				}

				// Handlers get the entry after it is stored, and get the replacement if one was
				// made above.
				if (auditRecordedHandlers != null) {
					auditRecordedHandlers(entry);
				}
			}
		}

		private static void AddEntry(LogEntry entry) {
			// Parent is set under the same lock, so the entry always names the list that holds it.
			lock (entries) {
				entries.Add(entry);
				entry.Parent = entries;
			}
		}

		private static void AddSessionEntry(LogEntry entry) {
			lock (sessionEntries) {
				sessionEntries.Add(entry);
				entry.Parent = sessionEntries;
			}
		}

		/// <summary>
		/// A null entry is ignored. Record calls this after Dispatch, so EntryAdded runs after the
		/// entry is stored and after AuditRecorded.
		/// </summary>
		public static void NotifyEntryHandlers(LogEntry entry) {
			if (entry != null) {
				if (entryAddedHandlers != null) {
					entryAddedHandlers(entry);
				}
			}
		}

		/// <summary>Call with a log entry when events are logged in the textbox</summary>
		public static void Record(LogEntry entry) {
			Dispatch(entry);
			NotifyEntryHandlers(entry);
		}

		/// <summary>Call this when the UI's "Reset" button is clicked</summary>
		public static void ResetCounters() {
			// Only the three non-session counters and entries are reset. Session counters and
			// sessionEntries keep their values.
			errorCount = ConfigReader.Read(1816);
			warningCount = ConfigReader.Read(1820);
			messageCount = ConfigReader.Read(1824);

			entries.Clear();
		}

		/// <summary>Writes an event message to the applications log file, if the log file has been defined.</summary>
		/// <param name="timeStamp">If <c>true</c>, displays a time stamp in front of the message.</param>
		/// <param name="showType">If <c>true</c>, display the object type of the control in front of the message.</param>
		/// <param name="logToFile">Logs a message to the log file</param>
		/// <param name="source">Source of the event (object)</param>
		/// <param name="message">The event message</param>
		public static void Write(bool timeStamp, bool showType, bool logToFile, string source, string message) {
			new FileLogger(timeStamp, showType, logToFile, source, message);
		}

		/// <summary>Writes a debug event to the application log file.</summary>
		/// <param name="source">Source of the event (object)</param>
		/// <param name="message">The event message</param>
		public static void Write(string source, string message) {
			new FileLogger(source, message);
		}

		public static void Forward(LogEntry entry) {
			if (entry != null) {
				// This uses the name given through Source, which stays empty until Source is set.
				new FileLogger(logFileName, entry);
			}
		}

		/// <summary>
		/// Gets the error, warning and message entries logged since the application started.
		/// </summary>
		/// <value>The event log collection.</value>
		public static List<LogEntry> Entries {
			// Unlike AllEntries, this returns the stored list itself, the same object AddEntry
			// locks on.
			get { return entries; }
		}

		/// <summary>
		/// Gets a dump of all messages since the application started, ordered by their time stamp.
		/// </summary>
		/// <value>The events.</value>
		public static List<LogEntry> AllEntries {
			get {

				var allEntries = new List<LogEntry>();

				// Each list is copied under its own lock, so the sort below works on a snapshot.
				// The list sort is unstable, so entries with equal Time may come out in any order.
				lock (entries) {
					foreach (var entry in entries) {
						allEntries.Add(entry);
					}
				}

				lock (sessionEntries) {
					foreach (var sessionEntry in sessionEntries) {
						allEntries.Add(sessionEntry);
					}
				}

				allEntries.Sort((left, right) => DateTime.Compare(left.Time, right.Time));
				return allEntries;
			}
		}

		/// <summary>
		/// Gets the count of messages of type LogEntry.EventType.Error
		/// </summary>
		/// <value>The error count.</value>
		public static int ErrorCount {
			get { return errorCount; }
		}

		/// <summary>Gets the count of messages of type LogEntry.EventType.Warning</summary>
		/// <value>The warning count.</value>
		public static int WarningCount {
			get { return warningCount; }
		}

		/// <summary>Gets the count of messages of type LogEntry.EventType.Message</summary>
		/// <value>The message count.</value>
		public static int MessageCount {
			get { return messageCount; }
		}

		/// <summary>Gets the count of messages of type LogEntry.EventType.SessionLoad</summary>
		/// <value>The load report count.</value>
		public static int SessionLoadCount {
			get { return sessionLoadCount; }
		}

		/// <summary>Gets the count of messages of type LogEntry.EventType.SessionUserAction</summary>
		/// <value>The user action report count.</value>
		public static int SessionUserActionCount {
			get { return sessionUserActionCount; }
		}

		/// <summary>Gets the count of messages of type LogEntry.EventType.SessionDebug</summary>
		/// <value>The debug report count.</value>
		public static int SessionDebugCount {
			get { return sessionDebugCount; }
		}

		/// <summary>Gets the count of messages of type LogEntry.EventType.SessionTiming</summary>
		/// <value>The timing event count.</value>
		public static int SessionTimingCount {
			get { return sessionTimingCount; }
		}

		/// <summary>Sets the log file name. The caller must provide the fully qualified path of the log file.</summary>
		/// <value>The name of the logging file.</value>
		public static string Source {
			set { logFileName = value; }
		}
	}
}
