/*
 * A DataTable filled from string lists: column names first through AddColumns, then rows through
 * AddRowValues, which matches values to columns by position. Any failure is rethrown as a plain
 * Exception with a context message.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace App {

    public class SchemaDataTable : DataTable {

        /// <summary>
        /// Only ColumnCount reads this value; it is never compared with the columns actually added.
        /// </summary>
        private int columnCount;

        public SchemaDataTable(string name, int columnCount) : base(name){
            this.columnCount = columnCount;
        }

        public void AddColumns(List<string> columnNames) {
            try {
                foreach (string columnName in columnNames) {
                    DataColumn column = Columns.Add(columnName);
                }
            }catch(Exception ex) {
                // A duplicate column name is rejected by the DataColumnCollection and reaches this
                // catch, which passes on the collection's message.
                throw new Exception("Cannot datatable.csv - " + ex.Message);
            }
        }

        public void AddRowValues(List<string> values) {

            try {

                DataRow row = NewRow();

                Rows.Add(row);

                int rowIndex = Rows.IndexOf(row);

                // With fewer values than columns, the trailing cells keep DBNull: for 3 columns,
                // ["a","b"] fills only the first two. More values than columns throw.
                if (values.Count <= Columns.Count) {
                    for (int column = 0; column < values.Count; column++) {
                        Rows[rowIndex][column] = values[column];
                    }
                } else {
                    throw new Exception("Cannot row insert into datatable.csv - records count missing");
                }


            } catch (Exception ex) {
                throw new Exception("Cannot row insert into datatable.csv - " + ex.Message);
            }
        }

        public int ColumnCount
        {
            get
            {
                return columnCount;
            }
        }
    }
}
