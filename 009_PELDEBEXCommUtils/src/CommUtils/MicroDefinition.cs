namespace CommUtils
{
    /// <summary>
    /// Holds a text keyed either by module and table or by an ID. The key fields a constructor does
    /// not set stay empty strings.
    /// </summary>
    internal class MicroDefinition
    {
        private string m_Module = string.Empty;
        private string m_Table = string.Empty;
        private string m_text = string.Empty;
        private string m_ID = string.Empty;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="module">Module number.</param>
        /// <param name="table">Table number.</param>
        /// <param name="text">Text to be showed.</param>
        public MicroDefinition(string module, string table, string text)
        {
            // This constructor leaves ID as an empty string.
            m_Module = module;
            m_Table = table;
            m_text = text;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ID">Definition ID number.</param>
        /// <param name="text">Definition text.</param>
        public MicroDefinition(string ID, string text)
        {
            // This constructor leaves Module and Table as empty strings.
            m_ID = ID;
            m_text = text;
        }

        // Getters
        public string ID { get { return m_ID; } }
        public string Module { get { return m_Module; } }
        public string Table { get { return m_Table; } }
        public string Text { get { return m_text; } }
    }
}
