using System;
using System.Collections.Generic;

namespace CommUtils
{
    /// <summary>
    /// Class containing instance of SpecialDataTypeFormatInfo, along with FormatterTexts and FormatterStrings.
    /// Each object of this class knows all needed format information of combined data type.
    /// Also gives possibilyt to format values from bytearray to string according to format rules.
    /// </summary>
    public class SpecialDataTypeFormatManager
    {
        private List<SpecialDataTypeFormatInfo> m_specialDataTypeInfos = new List<SpecialDataTypeFormatInfo>();
        //these to are to be used in formatting
        private List<FormatterString> m_formatterStrings = new List<FormatterString>();
        private List<FormatterText> m_formatterTexts = new List<FormatterText>();
        // conversion pair tables
        private ConvPairTables m_CPTables;

        public SpecialDataTypeFormatManager(ConvPairTables tables)
        {
            m_CPTables = tables;
        }

        /// <summary>
        /// Determines whether there is format information for special data type.
        /// </summary>
        private bool IsThereFormatDataAvailable()
        {
            if (m_specialDataTypeInfos.Count > 0) { return true; }
            else if (m_formatterTexts.Count > 0) { return true; }
            else if (m_formatterStrings.Count > 0) { return true; }
            return false;
        }

        /// <summary>
        /// Returns SpecificDataTypeFormatInfo-object correspoinding to given IEC-Type.
        /// </summary>
        /// <param name="IECType">IECType of the wanted SpecialDataTypeFormatInfo.</param>
        /// <returns>Specialdatatype format info object.</returns>
        public SpecialDataTypeFormatInfo GetSpecialDataTypeFormatInformation(Int32 IECType)
        {
            // special data types (with IEC types: 12,13,14,15) has 1022 as its defined IEC type
            if (IECType >= 12 && IECType <= 15)
                IECType = 1022;

            // is IEC type found in special data type info list
            foreach (SpecialDataTypeFormatInfo specialInfo in m_specialDataTypeInfos)
            {
                if (specialInfo.IECType == IECType)
                {
                    return specialInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets special data type format string corresponding to given module, table and row id.
        /// </summary>
        /// <param name="module">Wanted module.</param>
        /// <param name="table">Wanted table.</param>
        /// <param name="row">Wanted row (DataElemnt inside table).</param>
        /// <returns>Formatstring.</returns>
        public string GetSpecialDataTypeFormatString(Int32 module, Int32 table, Int32 row)
        {
            foreach (FormatterString formatterString in m_formatterStrings)
            {
                if (formatterString.Module == module && formatterString.Table == table && formatterString.Row == row)
                {                    
                     return formatterString.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets special data type format text corresponding to given module, table and row id.
        /// </summary>
        /// <param name="module">Wanted module.</param>
        /// <param name="table">Wanted table.</param>
        /// <param name="row">Wanted row (DataElemnt inside table).</param>
        /// <returns>Fomatstring.</returns>
        public string GetSpecialDataTypeFormatText(Int32 module, Int32 table, Int32 row)
        {
            foreach (FormatterText formatterText in m_formatterTexts)
            {
                if (formatterText.Module == module && formatterText.Table == table && formatterText.Row == row) 
                {
                    return formatterText.Value;
                }
            }
            return null;
        }


        /// <summary>
        /// Adding a FormatterText to the manager.
        /// </summary>
        /// <param name="moduleID">Module number where the definition is added.</param>
        /// <param name="tableID">Table number where the definition is added.</param>
        /// <param name="rowID">Row number where the definition is added.</param>
        /// <param name="value">Text value used in the formatting.</param>
        public void AddFormatterText(Int32 moduleID, Int32 tableID, Int32 rowID, string value)
        {            
            // don't add existing format
            foreach (FormatterText formatterText in this.FormatterTexts)
            {
                if (formatterText.Module == moduleID && formatterText.Table == tableID && formatterText.Row == rowID)
                {
                    return;
                }
            }
            //finally
            FormatterText ft = new FormatterText(moduleID, tableID, rowID, value);
            this.FormatterTexts.Add(ft);
        }

        
        /// <summary>
        /// Adding a FormatterString to the manager.
        /// </summary>
        /// <param name="moduleID">Module number where the definition is added.</param>
        /// <param name="tableID">Table number where the definition is added.</param>
        /// <param name="rowID">Row number where the definition is added.</param>
        /// <param name="value">Text value used in the formatting.</param>
        public void AddFormatterString(Int32 moduleID, Int32 tableID, Int32 rowID, string value)
        {
            // don't add existing format
            foreach (FormatterString formatterString in this.FormatterStrings)
            {
                if (formatterString.Module == moduleID && formatterString.Table == tableID && formatterString.Row == rowID)
                {
                    return;
                }
            }
            // add new format
            FormatterString fs = new FormatterString(moduleID, tableID, rowID, value);
            this.FormatterStrings.Add(fs);
            
        }


        /// <summary>
        /// Getter and setter for SpecialDataTypeDefaultFormatInformation.
        /// </summary>
        public List<SpecialDataTypeFormatInfo> SpecialDataTypeDefaultFormatInformation
        {
            get { return m_specialDataTypeInfos; }
            set { m_specialDataTypeInfos = value;}
        }

        public List<FormatterString> FormatterStrings
        {
            get { return m_formatterStrings; }
            set { m_formatterStrings = value; }
        }

        public List<FormatterText> FormatterTexts
        {
            get { return m_formatterTexts; }
            set { m_formatterTexts = value; }
        }

        /// <summary>
        /// Readonly getter for DataAvailable.
        /// </summary>
        public bool DataAvailable { get { return IsThereFormatDataAvailable(); } }

        /// <summary>
        /// Readonly getter for Conversion pair tables.
        /// </summary>
        public  ConvPairTables ConversionPairs { get { return m_CPTables; } }
    }
}
