using System.Data;
using App;

namespace FileHandler
{
    /// <summary>
    /// A .vdb text table file (tables in the DataSetTextSerializer format).
    /// </summary>
    public class VDBFile : VFile
    {
        private DataSetTextSerializer m_content;

        public VDBFile(byte[] data)
        {
            m_content = new DataSetTextSerializer(data);
        }

        public DataSet FileContent
        {
            get { return m_content.Data; }
        }

        public override byte[] GetAsBinary()
        {
            return m_content.Serialize();
        }
    }
}
