using System;

namespace CommUtils
{
    /// <summary>
    /// Base class for FormatterText and FormatterString.
    /// Provides module, table and row ids, and string value.
    /// </summary>
    public class FormatterInfo
    {
        /// <summary>
        /// These fields are set only by the constructor and exposed only through getters, so an
        /// instance never changes after creation.
        /// </summary>
        private Int32 m_module;
        private Int32 m_table;
        private Int32 m_row;
        private string m_value = string.Empty;

        public FormatterInfo(Int32 module, Int32 table, Int32 row, string value)
        {
            m_module = module;
            m_table = table;
            m_row = row;
            // This overwrites the empty-string initializer, so passing null leaves Value null.
            m_value = value;
        }

        // Read only getters
        public Int32 Module { get { return m_module; } }
        public Int32 Table { get { return m_table; } }
        public Int32 Row { get { return m_row; } }
        public string Value { get { return m_value; } }
    }

    /// <summary>
    /// Class for formatter texts, extends FormatterInfo.
    /// </summary>
    public class FormatterText : FormatterInfo
    {        
        /// <summary>
        /// Adds nothing to the base. Only the type distinguishes texts from strings.
        /// </summary>
        public FormatterText(Int32 module, Int32 table, Int32 row, string value)
            :base( module, table, row, value)
        {
        }

    }

    /// <summary>
    /// Class for formatter strings, extends FormatterInfo.
    /// </summary>
    public class FormatterString : FormatterInfo
    {        
        public FormatterString(Int32 module, Int32 table, Int32 row, string value)
            : base(module, table, row, value)
        {
        }

    }
}
