/*
 * Keeps conversion pair tables in one Hashtable keyed by module and table, so a rule's
 * module,table link can find its table. Adding a table whose Module and Table are already stored
 * replaces the stored one. GetConvPairTables copies the values out in the Hashtable's unspecified
 * order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CommUtils
{
    [Serializable]
    public class ConvPairTables
    {
        private Hashtable ConvPairTableStorage = new Hashtable();

        #region Constructors

		public ConvPairTables( )
		{

        }

        #endregion Constructors

        #region Public Methods

        public bool GetConvPairTable(int moduleID, int tableID, ref ConvPairTable ConvPairs)
        {
            // The key puts the module in the upper 16 bits and adds the table, e.g. module 2,
            // table 7 gives 131079; AddConvPairTable builds the same key from the table's own
            // Module and Table.
            if (ConvPairTableStorage.ContainsKey((moduleID << 16) + tableID))
            {
                ConvPairs = (ConvPairTable)ConvPairTableStorage[(moduleID << 16) + tableID];
                return true;
            }
            else
                return false;
        }

        public void AddConvPairTable(ConvPairTable ConvPairs)
        {
            int module = ConvPairs.Module;
            int table = ConvPairs.Table;

            if (ConvPairTableStorage.ContainsKey((module << 16) + table))
            {
                ConvPairTableStorage.Remove((module << 16) + table);
                ConvPairTableStorage.Add((module << 16) + table, ConvPairs);
            }
            else
                ConvPairTableStorage.Add((module << 16) + table, ConvPairs);
        }

        public List<ConvPairTable> GetConvPairTables()
        {
            List<ConvPairTable> list = new List<ConvPairTable>();

            foreach (ConvPairTable item in ConvPairTableStorage.Values)
            {
                list.Add(item);
            }

            return list;
        }

        public void ClearTables()
        {
            ConvPairTableStorage.Clear();
        }
        #endregion Public Methods

    }
}
