/*
 * Keeps static, process-wide tables of LocalizedStrings keyed by name, split into a primary and a
 * fallback table, plus a table mapping int codes to messages. Lookups always check primary before
 * fallback. A null or unknown name falls back to DefaultEntry, which repeats that order for a
 * fixed key from EncodedStrings and finally yields a new empty LocalizedStrings. Register is the
 * only code that fills the named tables, so it must run before lookups can find anything.
 */
namespace App
{
    public static class ResourceLookup
    {
        private const string Revision = "0001";
        private static System.Collections.Generic.Dictionary<string, LocalizedStrings> primaryEntries = new System.Collections.Generic.Dictionary<string, LocalizedStrings>();
        private static System.Collections.Generic.Dictionary<string, LocalizedStrings> fallbackEntries = new System.Collections.Generic.Dictionary<string, LocalizedStrings>();
        private static System.Collections.Generic.Dictionary<int, string> messageTable = new System.Collections.Generic.Dictionary<int, string>();
        
        public static string DefaultName
        {
            get
            {
                return DefaultEntry.GetCategorized(EncodedStrings.ReadString(117), EncodedStrings.ReadString(117));
            }
        }
        
        public static LocalizedStrings DefaultEntry
        {
            get
            {
                if (primaryEntries.ContainsKey(EncodedStrings.ReadString(120)))
                {
                    return primaryEntries[EncodedStrings.ReadString(120)];
                }

                if (fallbackEntries.ContainsKey(EncodedStrings.ReadString(120)))
                {
                    return fallbackEntries[EncodedStrings.ReadString(120)];
                }

                // A fresh instance is built on each miss and never stored, so changes made to it
                // are not kept.
                return new LocalizedStrings();
            }
        }
        
        public static void SetMessages(System.Collections.Generic.Dictionary<int, string> messages)
        {
            // Replaces the table by reference, so later changes the caller makes to that
            // dictionary show up here.
            messageTable = messages;
        }
        
        public static string GetMessage(int code)
        {
            if (messageTable.ContainsKey(code))
            {
                return messageTable[code];
            }

            return string.Empty;
        }
        
        /// <summary>
        /// Each table keeps the first value registered for a name. A repeat Register leaves
        /// existing entries untouched and only fills a table that still lacks the name.
        /// </summary>
        public static void Register(string name, LocalizedStrings primary, LocalizedStrings fallback)
        {
            if (!primaryEntries.ContainsKey(name))
            {
                primaryEntries.Add(name, primary);
            }

            if (!fallbackEntries.ContainsKey(name))
            {
                fallbackEntries.Add(name, fallback);
            }
        }
        
        public static LocalizedStrings Find(string name)
        {
            if (name != null)
            {
                if (primaryEntries.ContainsKey(name))
                {
                    return primaryEntries[name];
                }

                if (fallbackEntries.ContainsKey(name))
                {
                    return fallbackEntries[name];
                }
            }

            return DefaultEntry;
        }
        
        /// <summary>
        /// The message table is left as is; only the named entries are removed.
        /// </summary>
        public static void ClearAll()
        {
            fallbackEntries.Clear();
            primaryEntries.Clear();
        }
    }
}
