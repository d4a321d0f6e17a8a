using System;
using System.Collections.Generic;
using System.Data;

namespace CommUtils
{
    /// <summary>
    /// Struct containing information of single member inside complex type.
    /// </summary>
    public struct TypeMemberInfo
    {
        public Int32 Offset;
        public Int32 Type;
        public Int32 TableSize;
        public string MemberName;

        //constructor
        public TypeMemberInfo(Int32 offset, Int32 type, Int32 tableSize, string memberName)
        {
            Offset = offset;
            Type = type;
            TableSize = tableSize;
            MemberName = memberName;
        }

    }

    /// <summary>
    /// Info class foes special data type formatting
    /// </summary>
    public class SpecialDataTypeFormatInfo
    {        
        private SpecialDataTypeFormatManager m_SDTFManager;
        private FormatRuleManager m_formatRuleManager;
        private Int32 m_IECType;
        // IECype converter
        private IECTypeConverter m_converter = new IECTypeConverter();
        private List<TypeMemberInfo> m_members = new List<TypeMemberInfo>();
        private string m_formatString = string.Empty;        
        
        public SpecialDataTypeFormatInfo(Int32 IECType, DataTable formatTable, string formatString, SpecialDataTypeFormatManager manager)
        {
            m_IECType = IECType;
            //transfer data from DataTable to TypeMemberInfo structures
            foreach (DataRow row in formatTable.Rows)
            {
                m_members.Add(new TypeMemberInfo(Convert.ToInt32(row["Offset"]),
                                                Convert.ToInt32(row["Type"]),
                                                Convert.ToInt32(row["TableSize"]),
                                                row["MemberName"].ToString()));
            }
            m_formatString = formatString;
            m_SDTFManager = manager;
            m_formatRuleManager = new FormatRuleManager(m_SDTFManager, formatString);
        }

        public SpecialDataTypeFormatInfo(Int32 IECType, List<TypeMemberInfo> members, string formatString, SpecialDataTypeFormatManager manager)
        {
            m_IECType = IECType;
            m_members = members;
            m_formatString = formatString;
            m_SDTFManager = manager;
            m_formatRuleManager = new FormatRuleManager(m_SDTFManager, formatString);
        }

        /// <summary>
        /// Returns member value of combined data type as string representation in nonformatted form.
        /// </summary>
        public string GetMemberValueAsString(byte[] valueInArray, string formatString, Int32 memberNumber)
        {
            //format string is chosen according to need
            FormatRuleManager temporaryFormatRuleManager = m_formatRuleManager;
            if (formatString != "")           
            {
                temporaryFormatRuleManager = new FormatRuleManager(m_SDTFManager, formatString);
            }
            List<Int32> rules = temporaryFormatRuleManager.GetMElementSelectorValues();
            if (!rules.Contains(memberNumber))
            {
                throw new Exception("Invalid member number!");
            }

            // 1) handle table case 2) hanlde struct case
            //declare and initalize needed variables
            Int32 type = 0;
            Int32 offset = 0;
            Int32 size = 0;
            string output = string.Empty;
            
            //struct
            if (IsTable() == false)
            {
                type = this.Members[memberNumber-1].Type;
                if (m_converter.IsSpecialType(type))
                    throw new NotImplementedException("Can not edit special types inside special types");

                //determine size of type 
                size = m_converter.GetSizeInBytes(type);
                offset = this.Members[memberNumber-1].Offset;
                //convert
                if (m_converter.TryReadValue(valueInArray, offset, size, type, ref output) == false)
                {
                    throw new Exception("Failed to convert struct member " + memberNumber + ".");
                }
            }
            //"complex element table", itemsize contains amount of elements in table, memberpositions contain their sizes
            else
            {
                type = Members[0].Type;
                if (m_converter.IsSpecialType(type))
                    throw new NotImplementedException("Can not edit special types inside special types");

                //determine size of type
                size = m_converter.GetSizeInBytes(type);
                offset = size * (memberNumber-1)  ;
                //convert
                if (m_converter.TryReadValue(valueInArray, offset, size, type, ref output) == false)
                {
                    throw new Exception("Failed to convert table member " + memberNumber + ".");
                }
            }
            return output;
        }


        /// <summary>
        /// Gets formatted version of value.
        /// </summary>
        public string GetFormattedValue(byte[] valueInArray, string formatString)
        {            
            try
            {                
                //format string is chosen according to need
                FormatRuleManager temporaryFormatRuleManager = m_formatRuleManager;
                if (formatString != "")
                {
                    temporaryFormatRuleManager = new FormatRuleManager(m_SDTFManager, formatString);
                }
                string formattedValue = temporaryFormatRuleManager.StartCharacters;

                //get values to be used in formattting               
                List<Int32> rules = temporaryFormatRuleManager.GetMElementSelectorValues();
                //prosess every member
                foreach (Int32 i in rules)
                {                    
                    FormatRule currentRule = temporaryFormatRuleManager.GetRule(i);
                    if (currentRule == null)
                        throw new Exception("FormatRule cannot be null.");
                    //get value of member as a string
                    string valueString = GetMemberValueAsString(valueInArray, formatString, i);
                    //do formatting with value
                    if (currentRule.HasFormatters)
                    {
                        currentRule.FormatValue(ref valueString);                    
                    }
                    //add formattted value on top of output
                    formattedValue += (valueString + currentRule.SeparatingString);
                }
                //return result
                return formattedValue;
            }
            catch (Exception e)
            { throw new Exception("Failed to get formatted value. " + e.Message); }            
            
        }


        /// <summary>
        /// Whether member type is table or structure
        /// </summary>
        public bool IsTable()
        {
            if (m_members[0].TableSize == 0)
            {
                return false;
            }
            return true;//table
        }

        /// <summary>
        /// Getter for the members.
        /// </summary>
        public List<TypeMemberInfo> Members { get { return m_members; } }
        public Int32 IECType { get { return m_IECType; } }
        public string FormatString { get { return m_formatString; } }
        /// <summary>
        /// Gets size of format info.
        /// </summary>
        public Int32 Size
        {
            get
            {
                //NOTE:
                //Size is taken from last member and last member (table or struct) can't be special type=>size is determined GetIECSize(TypeMemberInfo.Type)
                //Size of struct is sum of offset of last member and the size of type.
                //Size of table is Tablesize-elements multiplied with size of type. 
                if (m_members.Count == 0)
                {
                    return 0;
                }
                //update size of table
                else if (m_members[0].TableSize != 0)//if TableSize is 0 it is struct and not tabel
                {
                    if (m_converter.IsSpecialType(m_members[0].Type))
                        throw new NotImplementedException("Unable to count size of special type inside special type.");
                    return (m_members[0].TableSize * m_converter.GetSizeInBytes(m_members[0].Type));
                }
                else//struct
                {
                    return (m_members[m_members.Count - 1].Offset + m_converter.GetSizeInBytes(m_members[m_members.Count - 1].Type));
                }
            }
        }        
    }
}
