/*
 * Converts a DataSet to and from a tab-separated text layout in code page 1252, in which each
 * table starts with a marker line, then a column-name line, then one line per row. Reading goes
 * from the byte or stream constructors through ReadSection, which splits the text into lines, to
 * LoadDataSet, which uses PositionOfTableNames and SplitString to build one SchemaDataTable per
 * marker. Serialize writes the held DataSet back out, escaping newlines and tabs inside values so
 * that each row stays on one line.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Text;
using System.IO;

namespace App
{
    public class DataSetTextSerializer
    {
        /// <summary>
        /// A line is a table header only when it starts with this exact text; header detection in
        /// both PositionOfTableNames and LoadDataSet relies on it.
        /// </summary>
        private const string TABLENAMEMARKER = "\\$TABLE";
        private const char COLUMNSEP = '\t';
        private const char LINESEP = '\n';
        private const char LINESEP_LF = '\r';
        /// <summary>
        /// Both reading and writing use this encoding, so Serialize produces bytes in the same code
        /// page that the byte-array constructors decode.
        /// </summary>
        protected static readonly Encoding ANSI = CodePagesEncodingProvider.Instance.GetEncoding(1252);
        private DataSet m_Dataset;
        /// <summary>
        /// Stays empty when the instance is built from a DataSet, so SourceName then returns an
        /// empty string.
        /// </summary>
        private string m_FileName = String.Empty;

        public DataSetTextSerializer(DataSet dataSet)
        {
            m_Dataset = dataSet;
        }

        public DataSetTextSerializer(byte[] byteArray) :
            this(new StreamReader(new MemoryStream(byteArray), ANSI), String.Empty) { }

        public DataSetTextSerializer(byte[] byteArray, string fileName) :
            this(new StreamReader(new MemoryStream(byteArray), ANSI), fileName) { }

        /// <summary>
        /// Any parse failure is rethrown as a plain Exception that names the file and carries only
        /// the original message.
        /// </summary>
        public DataSetTextSerializer(StreamReader ioStream, string fileName)
        {
            try
            {
                m_FileName = fileName;
                LoadDataSet(ReadSection(ioStream));
            }
            catch (Exception ex)
            {
                throw new Exception("File '" + fileName + "' not read: " + ex.Message);
            }
        }

        /// <summary>
        /// Read out the frag text iostream into lines in a list.
        /// </summary>
        /// <param name="ioStream">The frag text</param>
        /// <returns>Frag text separated as lines in a list</returns>
        private IList<string> ReadSection(StreamReader ioStream)
        {
            IList<String> lines = new List<String>();
            for (String line = ioStream.ReadLine(); line != null; line = ioStream.ReadLine())
            {
                // Turns the two-character escape written by Serialize back into a real newline
                // before any splitting, so one text line can hold a multi-line value.
                lines.Add(line.Replace("\\n", LINESEP.ToString()));
            }
            // The reader is closed here, so a caller's StreamReader cannot be used after
            // construction.
            ioStream.Close();
            return lines;
        }

        /// <summary>
        /// Populate dataset from datasection in frag text.
        /// </summary>
        /// <param name="sectionLines">The data section of a frag text</param>
        private void LoadDataSet(IList<String> sectionLines)
        {
            m_Dataset = new DataSet();
            List<int> positions = PositionOfTableNames(sectionLines);

            foreach (int position in positions)
            {
                // $TABLE line
                string tableNameLine = sectionLines[position];

                // Get the tablename and the key value type
                int posOfColumnSep = tableNameLine.IndexOf(COLUMNSEP);
                // For a header such as marker, tab, "Orders", tab, "3", this leaves
                // "Orders<tab>3", which yields the name "Orders" and the caption "3". With no
                // second tab, IndexOf returns -1 and Substring throws.
                string tableInfo = tableNameLine.Substring(posOfColumnSep + 1);
                posOfColumnSep = tableInfo.IndexOf(COLUMNSEP);
                string tableName = tableInfo.Substring(0, posOfColumnSep);
                string tableCaption = tableInfo.Substring(posOfColumnSep + 1);

                // Make the table
                int primaryKeyValueType = 0;
                // A non-numeric third field stops the whole load, and the constructor wraps that
                // error.
                if (!Int32.TryParse(tableCaption, out primaryKeyValueType)) throw new Exception("Error parsting table: ");
                SchemaDataTable tbl = new SchemaDataTable(tableName, primaryKeyValueType);

                // Column names
                tableNameLine = sectionLines[position + 1];
                // A blank column line gives an empty list, so the table is added with no columns
                // and no rows. A marker on the final line makes position + 1 out of range.
                if (SplitString(tableNameLine).Count != 0)
                {
                    tbl.AddColumns(SplitString(tableNameLine));
                    // Add rows until the next table
                    int j = position + 1;
                    // Reads rows from the line after the column names until the next marker or the
                    // end of the lines, so each row belongs to the nearest marker above it.
                    do
                    {
                        j++;
                        if (j == sectionLines.Count)
                            break;
                        tableNameLine = sectionLines[j];

                        if (!tableNameLine.StartsWith(TABLENAMEMARKER))
                        {
                            tbl.AddRowValues(SplitString(tableNameLine));
                        }
                    } while (!tableNameLine.StartsWith(TABLENAMEMARKER));
                }

                m_Dataset.Tables.Add(tbl);
            }
        }

        private List<int> PositionOfTableNames(IList<string> sectionLines)
        {
            List<int> positionList = new List<int>();

            foreach (string secLn in sectionLines)
            {
                if (secLn.StartsWith(TABLENAMEMARKER))
                    positionList.Add(sectionLines.IndexOf(secLn));
            }

            return positionList;
        }

        /// <summary>
        /// Splits on tabs and unescapes each field. "a&lt;tab&gt;&lt;tab&gt;b" gives "a", "", "b",
        /// but "a&lt;tab&gt;b&lt;tab&gt;" gives only "a", "b", because an empty last field is
        /// dropped.
        /// </summary>
        private List<string> SplitString(string strToSplit)
        {
            List<string> stringList = new List<String>();
            string temp = string.Empty;
            foreach(char element in strToSplit)
            {
                if (element == COLUMNSEP)
                {
                    stringList.Add(temp.Replace("\\t", COLUMNSEP.ToString()));
                    temp = string.Empty;
                    continue;
                }
                temp = temp + element;
            }
            if (temp.Length > 0)
                stringList.Add(temp.Replace("\\t", COLUMNSEP.ToString()));

            return stringList;
        }

        /// <summary>
        /// Collects only the table names, one per table, in the DataSet's table order.
        /// </summary>
        private List<string> ConvertDataSetToListOfStrings()
        {
            List<string> lines = new List<String>();
            foreach (DataTable table in m_Dataset.Tables)
            {
                lines.Add(table.TableName);
            }
            return lines;
        }

        /// <summary>
        /// Create a string from dataset.
        /// </summary>
        /// <returns>The dataset represented in "fragmented" text format</returns>
        public byte[] Serialize()
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataTable table in m_Dataset.Tables)
            {
                // The third header field is the SchemaDataTable's ColumnCount, or 0 for any other
                // DataTable.
                sb.Append(TABLENAMEMARKER + COLUMNSEP + table.TableName + COLUMNSEP + (table is SchemaDataTable ? ((SchemaDataTable)table).ColumnCount : 0) + LINESEP);
                foreach (DataColumn column in table.Columns)
                {
                    sb.Append(column.ColumnName);
                    if (table.Columns.IndexOf(column) != table.Columns.Count - 1)
                        sb.Append(COLUMNSEP);
                }
                // The column line ends with Environment.NewLine while the header ends with a bare
                // '\n'. ReadLine accepts both.
                sb.Append(Environment.NewLine);
                foreach (DataRow row in table.Rows)
                {
                    foreach (DataColumn column in row.Table.Columns)
                    {
                        // Escapes newlines and tabs so a value cannot break the row or shift its
                        // columns. ReadSection and SplitString reverse these escapes.
                        sb.Append(row[column].ToString().Replace(LINESEP.ToString(), "\\n").Replace(COLUMNSEP.ToString(), "\\t"));
                        if (table.Columns.IndexOf(column) !=
                            table.Columns.Count - 1) { sb.Append(COLUMNSEP); }
                    }
                    // Every row ends with a newline except the last row of the last table, so the
                    // output has no trailing line break after the data.
                    if (table.Rows.IndexOf(row) != table.Rows.Count - 1 ||
                        table.Rows.IndexOf(row) == table.Rows.Count - 1 && table != m_Dataset.Tables[m_Dataset.Tables.Count - 1])
                        sb.Append(Environment.NewLine);
                }
            }

            return ANSI.GetBytes(sb.ToString());
        }

        public DataSet Data
        {
            get { return m_Dataset; }
        }

        public string SourceName
        {
            get { return m_FileName; }
        }
    }
}
