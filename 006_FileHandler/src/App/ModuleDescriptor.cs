/*
 * Holds a table number, module number and name for one module, together with a single backing file
 * that is either a VBNFile or a DataSetTextSerializer, depending on which constructor is used.
 */
using FileHandler;

namespace App
{
    public class ModuleDescriptor    
    {
        #region private members

		private int mTableNo;
		private int mModuleNo;
		private VBNFile mVBNFile;
		private DataSetTextSerializer mVDBFile;
        private string mName;

        #endregion

        #region Constructors
        
        /// <summary>
        /// This constructor leaves VDBFile null, so callers that need the serializer must assign it
        /// through the property.
        /// </summary>
        public ModuleDescriptor(int tableNo, int moduleNo, VBNFile vbnFile, string name)
        {
		    TableNo=tableNo;
		    ModuleNo=moduleNo;
			VBNFile=vbnFile;
            Name = name;
        }
        /// <summary>
        /// This constructor leaves VBNFile null, so readers must check which of the two file
        /// properties is set.
        /// </summary>
        public ModuleDescriptor(int tableNo, int moduleNo, DataSetTextSerializer vdbFile, string name)
        {
            TableNo = tableNo;
            ModuleNo = moduleNo;
            VDBFile = vdbFile;
            Name = name;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Setters store values unchecked, so any int, including zero or a negative number, is
        /// accepted.
        /// </summary>
        public int TableNo
        {
            get { return mTableNo; }
            set { mTableNo = value; }
        }
        public int ModuleNo
		{
			get { return mModuleNo; }
			set { mModuleNo = value; }
		}
        public VBNFile VBNFile
        {
            get { return mVBNFile; }
            set { mVBNFile = value; }
        }
        public DataSetTextSerializer VDBFile
        {
            get { return mVDBFile; }
            set { mVDBFile = value; }
        }
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }
        #endregion
    }
}
