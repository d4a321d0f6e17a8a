/*
 * Records one logged event as an observable object. It holds the message, the event type, an
 * optional drive name and the local time at which the entry was built. Read-only properties expose
 * these values, with the timestamp formatted by a pattern from the resource lookup and an icon
 * chosen by event type. The owning list must be handed in through Parent before Index is read,
 * because the index is found by searching that list. Visible is the only writable state, and
 * setting it notifies listeners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace App
{
    /// <summary>
    ///     Class LogEntry
    /// </summary>
    public class LogEntry : INotifyPropertyChanged
    {
        /// <summary>
        ///     type of a logged event
        /// </summary>
        public enum EventType
        {
            Error = 0, // Event is an error
            Warning = 1, // Event is a warning
            Message = 2, // Event is a message
            SessionLoad = 3, // Session Info: Load -> user loads a parameter file
            SessionUserAction = 4, // Session Info: User Action -> user performs some actions
            SessionDebug = 5, // Session Info: Debug -> program debug actions
            SessionTiming = 6 // Session Info: Timings
        };

        private int _index;
        private string _message;
        private EventType _type;
        private bool _visible;
        private DateTime _time;

        /// <summary>
        /// Module and method start as empty strings rather than null, so their getters return an
        /// empty string for entries built by these constructors.
        /// </summary>
        private string _module = string.Empty;
        private string _method = string.Empty;
        private string _driveName = string.Empty;

        /// <summary>
        /// This is the list that contains this entry. Index searches it, so it must be set before
        /// Index is read.
        /// </summary>
        private List<LogEntry> _parentList;

        /// <summary>
        ///     constructor initializing event
        /// </summary>
        /// <param name="message">string: event message</param>
        /// <param name="type">event: event type</param>
        public LogEntry(string message, EventType type)
        {
            _message = message;
            _type = type;
            // DateTime.Now gives local time, so Time and Timestamp reflect the clock when the
            // entry was created, not when it is shown.
            _time = DateTime.Now;
        }
        
        /// <summary>
        ///     constructor initializing event
        /// </summary>
        /// <param name="message">string: event message</param>
        /// <param name="driveName">string: name of the drive</param>
        /// <param name="type">event: event type</param>
        public LogEntry(string message, string driveName, EventType type)
        {
            _message = message;
            _driveName = driveName;
            _type = type;
            _time = DateTime.Now;
        }

        public List<LogEntry> Parent
        {
            set { _parentList = value; }
        }

        public int Index
        {
            get
            {
                // Zero means the index has not been computed yet. The position is looked up once,
                // stored 1-based and reused, so an entry at list position 4 returns 5 and keeps
                // returning 5 even if earlier entries are removed later. If the entry is not in
                // the list, 0 is returned and the search repeats on the next read. A parent list
                // that was never set throws here.
                if (_index == 0)
                    if (_parentList.Contains(this))
                        _index = _parentList.IndexOf(this) + 1;

                return _index;
            }
        }

        public string Message
        {
            get { return _message; }
        }

        public EventType Type
        {
            get { return _type; }
        }

        public string TypeAsString
        {
            get { return _type.ToString(); }
        }

        public string Module
        {
            get { return _module; }
        }

        public string Method
        {
            get { return _method; }
        }

        public string Timestamp
        {
            // The format pattern is read from the resource lookup on every call.
            get { return _time.ToString(ResourceLookup.ReadErrorMessage(15710)); }
        }

        public DateTime Time
        {
            get { return _time; }
        }

        public string DriveName
        {
            get { return _driveName; }
        }

        public BitmapFrame Image
        {
            // A new BitmapFrame is created on each read, and session event types yield null.
            get { return GetImage(); }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;

                // The event is raised on every assignment, even when the value does not change.
                // The property name passed with it is read from the resource lookup.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(ResourceLookup.ReadErrorMessage(15757)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private BitmapFrame GetImage()
        {
            switch (_type)
            {
                case EventType.Error:
                    {
                        // The icon path is a resource string appended to the application base
                        // directory to form an absolute Uri.
                        return BitmapFrame.Create(new Uri(AppDomain.CurrentDomain.BaseDirectory + ResourceLookup.ReadErrorMessage(6256)));
                    }

                case EventType.Warning:
                    {
                        return BitmapFrame.Create(new Uri(AppDomain.CurrentDomain.BaseDirectory + ResourceLookup.ReadErrorMessage(6322)));
                    }

                case EventType.Message:
                    {
                        return BitmapFrame.Create(new Uri(AppDomain.CurrentDomain.BaseDirectory + ResourceLookup.ReadErrorMessage(6392)));
                    }

                default:
                    {
                        return null;
                    }
            }
        }
    }
}
