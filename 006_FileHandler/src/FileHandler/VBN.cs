/*
 * Parses and rebuilds a binary table format. A header holds an option byte, the row size, the
 * header length and the column count, followed by column descriptors padded to whole rows;
 * fixed-width data rows come after it. VBNHeader decodes and re-encodes the header. VBNFile splits
 * a byte array into header and data, reads the column descriptors through AddColumns, and converts
 * each data row into a DataTable row using the column IEC types and sizes. Writing back
 * regenerates the header from its fields and appends the stored data bytes unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommUtils;

using System.Data;

namespace FileHandler
{
    #region VBNHeader        
    public class VBNHeader
    {
        /// <summary>
        /// Builds the header bytes from the given values and lets the byte-array constructor decode
        /// them, then attaches the column list. On this path column descriptors are not parsed from
        /// bytes.
        /// </summary>
        public VBNHeader(byte options, ushort dataRowSize, List<VBNColumn> columns, byte colCount, ushort rowCount)
            : this(CreateHeader(options, dataRowSize, columns, colCount), rowCount)

        {
            m_columns = columns;
        }

        /// <summary>
        /// Regenerated from the fields on every access; it is not the array that was originally
        /// parsed.
        /// </summary>
        byte[] m_headerData
        {
            get
            {
                return GetHeaderData();
            }
        }

        byte[] m_columnData
        {
            get
            {
                return GetColumnData(m_columns,m_datarowSize);
            }
        }

        Endianness m_endianitySwapper = new Endianness();

        /// <summary>
        /// The first six bytes are: option bits, row size (low byte then high byte), header length
        /// in rows (low, high) and column count. Example: 01 10 00 03 00 02 means the little-endian
        /// flag is set, rows are 16 bytes, the header is 3 rows (48 bytes) and there are 2 columns.
        /// </summary>
        public VBNHeader(byte[] headerData, ushort rowCount)
        {
            try
            {
                m_rowCount = rowCount;

                if (headerData.Length < 6)
                    throw new Exception("Invalid VBNHeader size.");

                m_optionBits = headerData[0];

                // The option flags are checked before any size field is read, so unsupported files
                // fail early.
                if (Unpacked)
                    throw new Exception("Handling unpacked VBN Files not implemented!");

                if (MultipleTables)
                    throw new Exception("Parsing VBN Files with multiple tables not implemented!");

                // Both size fields are assembled low byte first whatever the LittleEndian flag
                // says; in this document that flag affects only value conversion in VBNFile.
                m_datarowSize |= (ushort)(headerData[2] << 8);
                m_datarowSize |= (ushort)headerData[1];

                m_headerSize |= (ushort)(headerData[4] << 8);
                m_headerSize |= (ushort)headerData[3];

                m_colCount = headerData[5];
            }

            catch(Exception e)
            {
                // Every failure, including the checks above, is rethrown as a plain Exception
                // whose message carries this prefix; the original exception is not attached.
                throw new Exception("Error while parsing VBNHeader. " + e.Message);
            }
        }

        /// <summary>
        /// The header length is stored in rows: (padded column bytes + 6) / row size. Example:
        /// columns "A" and "BC" take 6 + 7 = 13 bytes; with 16-byte rows, 13 + 6 = 19 leaves 3, so
        /// padding adds 13 to reach 26, and (26 + 6) / 16 = 2 rows.
        /// </summary>
        private static byte[] CreateHeader(byte options, ushort dataRowSize, List<VBNColumn> columns,byte colCount)
        {
            ushort headerSize = (ushort)((GetColumnData(columns,dataRowSize).Length + 6) / dataRowSize);
            return new byte[] { options, (byte)dataRowSize, (byte)(dataRowSize >> 8), (byte)headerSize, (byte)(headerSize >> 8), colCount };
        }

        /// <summary>
        /// The first column with that exact name wins; an unknown name gives 0.
        /// </summary>
        public ushort GetColumnIECType(string name)
        {
            foreach (VBNColumn column in m_columns)
            {
                if (column.Name == name)
                    return column.IECType;
            }
            return 0;
        }

        public byte[] Data
        {
            get
            {
                // Sized by TotalHeaderSize, so bytes after the six fixed ones and the column
                // descriptors stay zero as padding.
                byte[] bytes = new byte[TotalHeaderSize];

                Array.Copy(m_headerData, bytes, m_headerData.Length);
                Array.Copy(m_columnData, 0, bytes, m_headerData.Length, m_columnData.Length);

                return bytes;
            }
        }

        /// <summary>
        /// Each descriptor is 2 bytes of IEC type and 2 bytes of size (both low byte first), then 1
        /// length byte and that many name bytes, each read as one char. Reading stops once the
        /// column count is reached, so trailing padding is ignored; columns already in the list
        /// count toward that limit. Example: 04 00 02 00 01 41 gives type 4, size 2, name "A".
        /// </summary>
        public void AddColumns(byte[] data)
        {
            ushort index = 0;
            while (m_columns.Count < m_colCount)
            {
                // Five bytes are needed before the name length is known; the name itself is
                // checked separately below.
                if (index + 5 > data.Length)
                    throw new Exception("Invalid VBNHeader column data.");

                VBNColumn column = new VBNColumn();
                column.IECType = data[index++];
                column.IECType += (ushort)(data[index++] << 8);

                column.Size = data[index++];
                column.Size += (ushort)(data[index++] << 8);

                byte len = data[index++];

                if (index + len > data.Length)
                    throw new Exception("Invalid VBNHeader column data.");

                for (int i = 0; i < len; i++)
                {
                    column.Name += (char)data[index++];
                }
                m_columns.Add(column);
            }
        }

        private byte[] GetHeaderData()
        {
            return new byte[] { m_optionBits, (byte)m_datarowSize, (byte)(m_datarowSize >> 8), (byte)m_headerSize, (byte)(m_headerSize >> 8), m_colCount };
        }

        /// <summary>
        /// Encodes columns in the same descriptor layout that AddColumns reads, keeping only the
        /// low byte of each name character. It then zero-pads so that the six fixed bytes plus the
        /// descriptors fill whole rows.
        /// </summary>
        private static byte[] GetColumnData(List<VBNColumn> columns, ushort rowsize)
        {
            byte[] data = new byte[0];
            byte[] temp = null;
            ushort index = 0;
            foreach (VBNColumn column in columns)
            {
                index = 0;
                byte[] colData = new byte[5 + column.Name.Length];

                colData[index++] = (byte)column.IECType;
                colData[index++] = (byte)(column.IECType >> 8);

                colData[index++] = (byte)column.Size;
                colData[index++] = (byte)(column.Size >> 8);

                colData[index++] = (byte)column.Name.Length;

                for (int i = 0; i < column.Name.Length; i++)
                {
                    colData[index++] = (byte)column.Name[i];
                }
                
                temp = new byte[data.Length + colData.Length];
                Array.Copy(data, temp, data.Length);
                Array.Copy(colData, 0, temp, data.Length, colData.Length);

                data = temp;
            }

            // Remainder of the full header length divided by the row size; when it is zero no
            // padding is added.
            int datalength = (data.Length + 6) % rowsize;
            if (datalength != 0)
            {
                temp = new byte[data.Length + (rowsize - datalength)];
                Array.Copy(data, temp, data.Length);
                data = temp;
            }

            return data;
        }

        /// <summary>
        /// Bit 0 (0x01) of the option byte.
        /// </summary>
        public bool LittleEndian
        {
            get
            {
                if ((m_optionBits & 0x01) > 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Bit 1 (0x02) of the option byte.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                if ((m_optionBits & 0x02) > 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Bit 3 (0x08); the parsing constructor rejects headers that have it set.
        /// </summary>
        public bool Unpacked
        {
            get
            {
                if ((m_optionBits & 0x08) > 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Bit 4 (0x10); headers with it set are also rejected when parsing.
        /// </summary>
        public bool MultipleTables
        {
            get
            {
                if ((m_optionBits & 0x10) > 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Bits 2 and 3 of the option byte, read as a value from 0 to 3.
        /// </summary>
        public byte VersionNumber
        {
            get
            {
                return (byte)((m_optionBits >> 2) & 0x03);
            }
        }

        public ushort RowSize
        {
            get
            {
                return m_datarowSize;
            }
        }

        /// <summary>
        /// Holds whatever was passed in; VBNFile's parsing path passes 0, and the value is not
        /// derived from the data.
        /// </summary>
        public ushort RowCount
        {
            get
            {
                return m_rowCount;
            }
        }

        public ushort TotalHeaderSize
        {
            get
            {
                // Header rows times row size, cut to 16 bits: 3 rows of 16 bytes give 48.
                return (ushort)(m_headerSize * m_datarowSize);
            }
        }

        public List<VBNColumn> Columns
        {
            get
            {
                return m_columns;
            }
        }

        private List<VBNColumn> m_columns = new List<VBNColumn>();

        
        private byte m_optionBits = 0;
        private ushort m_datarowSize = 0;
        private ushort m_headerSize = 0;
        private ushort m_rowCount = 0;
        private byte m_colCount = 0;
    }
    #endregion

    /// <summary>
    /// One column descriptor: its IEC type code, its byte width in every data row, and its name.
    /// </summary>
    public class VBNColumn
    {
        public VBNColumn()
        {
        }

        public ushort IECType
        {
            get
            {
                return m_IECType;
            }
            set
            {
                m_IECType = value;
            }
        }

        public ushort Size
        {
            get
            {
                return m_size;
            }
            set
            {
                m_size = value;
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        ushort m_IECType = 0;
        ushort m_size = 0;
        string m_name = string.Empty;
    }

    #region VBNFile
    public class VBNFile : VFile
    {
        /// <summary>
        /// Parses the header twice, once for each argument, then passes the header and the bytes
        /// after it to the main constructor.
        /// </summary>
        public VBNFile(uint ID, byte[] data)
            : this(ID, CreateHeader(data), CutHeader(CreateHeader(data), data))
        {
        }

        /// <summary>
        /// The header must cover at least the six fixed bytes and be no longer than the input.
        /// Bytes from 6 up to TotalHeaderSize are passed to AddColumns as descriptors.
        /// </summary>
        private static VBNHeader CreateHeader(byte[] data)
        {
            VBNHeader header = new VBNHeader(data, 0);

            if (header.TotalHeaderSize < 6 || header.TotalHeaderSize > data.Length)
                throw new Exception("Invalid VBNHeader size.");

            byte[] headerData = new byte[header.TotalHeaderSize - 6];
            Array.Copy(data, 6, headerData, 0, headerData.Length);

            header.AddColumns(headerData);
            return header;
        }

        /// <summary>
        /// Everything after the header is treated as data, including any bytes that don't fill a
        /// whole row.
        /// </summary>
        private static byte[] CutHeader(VBNHeader header, byte[] data)
        {
            byte[] newdata = new byte[data.Length - header.TotalHeaderSize];
            Array.Copy(data, header.TotalHeaderSize, newdata, 0, newdata.Length);

            return newdata;
        }

        IECTypeConverter m_IECTypeConverter = new IECTypeConverter();

        /// <summary>
        /// Creates one DataTable column per header column, then reads data rows whose width is the
        /// sum of the column sizes. Each field is converted by the IEC type converter, set to the
        /// header's byte order. Failures are rethrown with a prefixed message.
        /// </summary>
        public VBNFile(uint ID, VBNHeader header, byte[] data)
        {
            try
            {
                m_data = data;
                m_ID = ID;

                m_header = header;
                m_IECTypeConverter.LittleEndian = m_header.LittleEndian;

                m_table = new DataTable(ID.ToString());
                
                foreach (VBNColumn column in m_header.Columns)
                {
                    // A repeated name gets "2" appended ("Temp" becomes "Temp2"), so the column
                    // count still matches the header.
                    if (m_table.Columns.Contains(column.Name))
                    {
                        m_table.Columns.Add(new DataColumn(column.Name + 2));
                        Console.WriteLine("Table " + m_ID + " contained two " + column.Name + " columns.");
                        continue;
                    }

                    m_table.Columns.Add(new DataColumn(column.Name));
                }

                // The row stride comes from the column sizes, not from the header's RowSize.
                int rowSize = 0;
                foreach (VBNColumn column in m_header.Columns)
                    rowSize += column.Size;

                // A zero stride with data present would never advance, so it is rejected; empty
                // data with no columns gives an empty table.
                if (rowSize == 0 && data.Length > 0)
                    throw new Exception("Invalid VBN row size.");

                int index = 0;
                while (index < data.Length)
                {
                    // A partial row at the end fails the whole parse instead of being dropped.
                    if (index + rowSize > data.Length)
                        throw new Exception("Incomplete VBN data row.");

                    DataRow newRow = m_table.NewRow();

                    byte[] toConvert = null;

                    string value = string.Empty;
                    int i = 0;

                    foreach (VBNColumn column in m_header.Columns)
                    {
                        toConvert = new byte[column.Size];
                        Array.Copy(data, index, toConvert, 0, toConvert.Length);
                        index += toConvert.Length;

                        m_IECTypeConverter.TryReadValue(toConvert, column.IECType, ref value);
                        // Values are assigned by position, which relies on the DataTable columns
                        // having been added in header order above.
                        newRow[i++] = value;
                    }
                    m_table.Rows.Add(newRow);
                }
            }

            catch(Exception e)
            {
                throw new Exception("Error while parsing VBNFile. " + e.Message);
            }
        }

        /// <summary>
        /// Reassembles the bytes from the header's regenerated Data and the raw data kept from
        /// parsing. The DataTable is not read, so edits made through AsDataTable are not reflected.
        /// </summary>
        public override byte[] GetAsBinary()
        {
            byte[] data = new byte[m_header.Data.Length + m_data.Length];
            Array.Copy(m_header.Data, data, m_header.Data.Length);

                Array.Copy(m_data, 0, data, m_header.Data.Length, m_data.Length);

            return data;
        }

        public DataTable AsDataTable
        {
            get
            {
                return m_table;
            }
        }

        public uint ID
        {
            get
            {
                return m_ID;
            }
        }

        public VBNHeader Header
        {
            get
            {
                return m_header;
            }
        }

        private VBNHeader m_header;
        private DataTable m_table;
        private uint m_ID;

        private byte[] m_data;
    }
    #endregion
}
