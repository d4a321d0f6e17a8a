using System;
using System.Collections.Generic;
using System.IO;

namespace App.Setup
{
    /// <summary>
    /// The strings files found by UpdateChecker, and the one to use
    /// </summary>
    public class UpdateRegistry
    {
        private List<ToolEntry> entries = new List<ToolEntry>();
        private string selection;

        /// <summary>
        /// listPath names the file to use (its name without extension)
        /// </summary>
        public UpdateRegistry(string listPath)
        {
            selection = Path.GetFileNameWithoutExtension(listPath);
        }

        public void Add(ToolEntry entry)
        {
            entries.Add(entry);
        }

        /// <summary>
        /// The entry named by the list path, else the first one
        /// </summary>
        public ToolEntry SelectEntry()
        {
            foreach (ToolEntry entry in entries)
            {
                if (entry.Owner == selection)
                {
                    return entry;
                }
            }
            if (entries.Count > 0)
            {
                return entries[0];
            }
            throw new Exception("no file found");
        }

        public List<ToolEntry> Entries
        {
            get { return entries; }
        }
    }

    /// <summary>
    /// A strings file: its name, the CheckSum attribute of its root, its path
    /// </summary>
    public class ToolEntry
    {
        public ToolEntry(string owner, string source, string displayName)
        {
            Owner = owner;
            Source = source;
            DisplayName = displayName;
        }

        public string Owner { get; private set; }
        public string Source { get; private set; }
        public string DisplayName { get; private set; }
    }
}
