/*
 * Holds a module, table and row triple. The clsID subclass stores its ID in the row with module -2
 * and table 0, and ID returns that row only for clsID instances, 0 otherwise.
 */
namespace CommUtils
{
	public class clsMtr
	{

		public int m_Module;
		public int m_Table;
		public int m_Row;

		public int ID
		{
			get
			{
				if( this is clsID )
					return this.m_Row;
				else
					return 0;
			}
		}

		#region Constructors and Destructors

		public clsMtr( )
		{
			m_Module = m_Table = m_Row = 0;
		}
		
		public clsMtr( int module, int table, int row )
		{
			m_Module = module;
			m_Table = table;
			m_Row = row;
		}

		#endregion Constructors and Destructors
	}
	
	public class clsID : clsMtr
	{
		public clsID( int ID )
			: base( -2, 0, ID )
		{

		}
	}
}
