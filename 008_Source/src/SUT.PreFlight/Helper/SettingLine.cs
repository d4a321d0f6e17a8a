using System;
using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// A [section] of a configuration file with its "key = value" lines
    /// </summary>
    internal class SettingLine
    {
        private string _name;
        private Dictionary<string, string> _values = new Dictionary<string, string>();

        public SettingLine(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public void Add(string key, string value)
        {
            _values[key] = value;
        }

        /// <summary>
        /// The value of the key, or an empty string
        /// </summary>
        public string GetValue(string key)
        {
            string value;
            if (_values.TryGetValue(key, out value))
            {
                return value;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// The options of a run that a configuration file sets (the main window)
    /// </summary>
    public interface IRuntimeOptions
    {
        bool Verbose { get; }
        DomainContext Workspace { get; }
        string OutputPath { get; set; }
        bool AutoStart { get; set; }
    }
}
