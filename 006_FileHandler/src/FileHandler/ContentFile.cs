/*
 * Wraps a single row of a parsed file table and exposes its columns as read-only strings. Each
 * property reads the row again through GetCol on every access, so later changes to the row show
 * up. A column that the table lacks gives an empty string instead of an exception.
 */
using System;
using System.Linq;
using System.Data;

namespace FileHandler {
	#region Content file       
    public class ContentFile {

        private DataRow m_fileRow;

        public ContentFile(DataRow row) {
            m_fileRow = row;
        }
        /// <summary>
        /// The schema is checked first because indexing a DataRow by an unknown column name throws;
        /// a DBNull cell turns into an empty string through ToString.
        /// </summary>
        private string GetCol(string rowName) {
            if(m_fileRow.Table.Columns.Contains(rowName))
                return m_fileRow[rowName].ToString();

            return string.Empty;
        }

        public string Name {
            get {
                return GetCol("FILENAME");
            }
        }

        public string Path {
            get {
                return GetCol("PATH");
            }
        }

        public string Attrib {
            get {
                return GetCol("ATTRIB");
            }
        }

        public string Key {
            get {
                return GetCol("KEY");
            }
        }

        public string PreHook {
            get {
                return GetCol("PREHOOK");
            }
        }

        public string Action {
            get {
                return GetCol("ACTION");
            }
        }

        public string PostHook {
            get {
                return GetCol("POSTHOOK");
            }
        }
    }
#endregion
}
