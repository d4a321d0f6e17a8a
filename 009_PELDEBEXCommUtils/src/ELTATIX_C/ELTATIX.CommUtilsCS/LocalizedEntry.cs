/*
 * Holds one cached text entry, addressed either by a single key or by a category and name pair;
 * its values are set once through a constructor and are only read afterwards.
 */
namespace App
{
    internal class LocalizedEntry
    {
        private string m_Category = string.Empty;
        private string m_Name = string.Empty;
        private string m_Text = string.Empty;
        private string m_Key = string.Empty;

        public LocalizedEntry(string strCategory, string strName, string strText)
        {
            this.m_Category = strCategory;
            this.m_Name = strName;
            this.m_Text = strText;
        }

        /// <summary>
        /// Used for key-addressed entries; Category and Name keep their empty-string initial
        /// values.
        /// </summary>
        public LocalizedEntry(string strKey, string strText)
        {
            this.m_Key = strKey;
            this.m_Text = strText;
        }

        public string Key
        {
            get { return this.m_Key; }
        }

        public string Category
        {
            get { return this.m_Category; }
        }

        public string Name
        {
            get { return this.m_Name; }
        }

        public string Text
        {
            get { return this.m_Text; }
        }


    }
}
