/*
 * Pairs a number with a DataSetTextSerializer for its text, and can also hold an optional help
 * text serializer, which only the property setter supplies.
 */
namespace App
{
    public class TextResource
    {
        #region Private Variables
        private int mNumber;
        private DataSetTextSerializer mTextFile;
        private DataSetTextSerializer mHelpTextFile;
        #endregion
        #region Constructor
        /// <summary>
        /// HelpTextFile is not set here, so it stays null until it is assigned through its
        /// property.
        /// </summary>
        public TextResource(int number, DataSetTextSerializer textFile)
        {
            Number = number;
            TextFile = textFile;
        }
        #endregion
        #region Public Properties
        public int Number    
        {
            get { return mNumber; }
            set { mNumber = value; }
        }
        public DataSetTextSerializer TextFile
        {
            get { return mTextFile; }
            set { mTextFile = value; }
        }
        public DataSetTextSerializer HelpTextFile
        {
            get { return mHelpTextFile; }
            set { mHelpTextFile = value; }
        }  
        #endregion
    }
}
