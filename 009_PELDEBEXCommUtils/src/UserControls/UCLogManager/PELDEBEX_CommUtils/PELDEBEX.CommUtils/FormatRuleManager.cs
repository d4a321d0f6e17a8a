/*
 * Parses a format string into a leading literal and a list of rules, and applies a rule to turn a
 * raw value string into display text. The manager splits the string at each single '%' and turns
 * '%%' into a literal '%'. Each rule is a run of bracketed elements: the first is an M, T or U
 * selector, the middle ones are formatters, and any trailing text is the separator. A rule is
 * chosen by its selector's number. FormatValue then translates the value through a conversion pair
 * table from the shared SpecialDataTypeFormatManager, converts its base, and pads or trims it to
 * length.
 */
using System;
using System.Collections.Generic;

namespace CommUtils
{
    public class FormatRuleManager
    {
        private string          m_formatString  = string.Empty;
        private string          m_startString   = string.Empty;
        private List<FormatRule> m_rules;
        private SpecialDataTypeFormatManager m_SDTFManager;
        
        #region Constructors
        
        public FormatRuleManager(SpecialDataTypeFormatManager manager, string formatString)
        {
            List<string> rows = new List<string>();
            m_SDTFManager = manager;
            m_formatString = string.Copy(formatString);

            m_rules = new List<FormatRule>();

            #region Split format string to rule rows

            // Split example: "ID:%[M:1][L:1,3],%[M:2][B:16]" gives rows "ID:", "%[M:1][L:1,3],"
            // and "%[M:2][B:16]"; a '%' followed by another '%' is stepped over, and a '%' within
            // the last two characters never starts a row.
            int index = 0;
            for (int i = 0; i < formatString.Length; i++)
            {
                char value = formatString[i];
                if (value.Equals('%'))
                {
                    if (formatString.Length > (i + 2))
                    {
                        if (!formatString[i + 1].Equals('%'))
                        {
                            rows.Add(formatString.Substring(index, i - index));
                            index = i;
                        }
                        else
                            i++;
                    }
                }
            }
            // The final row is always added, so a string with no splitting '%' yields only a start
            // string and no rules.
            rows.Add(formatString.Substring(index, formatString.Length - index));

            if (rows.Count > 0)
            {
                m_startString = rows[0];
                rows.RemoveAt(0);
                m_startString = m_startString.Replace("%%", "%");
            }

            #endregion Split format string to rule rows

            #region Parse rules

            for (int i = 0; i < rows.Count; i++)
            {
                // Drops the '%' that started the row, then unescapes '%%', e.g. "%[M:2][B:16]"
                // becomes the rule "[M:2][B:16]".
                rows[i] = rows[i].Remove(0, 1);
                rows[i] = rows[i].Replace("%%", "%");
                m_rules.Add(new FormatRule(m_SDTFManager, rows[i]));
            }

            #endregion Parse rules
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Returns the first rule whose selector number matches. Reading ElementSelectorValue on a
        /// T-selector rule throws, so reaching such a rule before a match makes this fail. A miss
        /// is reported as an exception rather than null, e.g. "Failed to get format rule.
        /// FormatRule for element selector value 5 not found."
        /// </summary>
        public FormatRule GetRule(int elementSelectorValue)
        {
            try
            {
                foreach (FormatRule rule in m_rules)
                {
                    if (rule.ElementSelectorValue == elementSelectorValue)
                        return rule;
                }
                throw new Exception("FormatRule for element selector value " + elementSelectorValue.ToString() + " not found.");
            }
            catch (Exception e)
            {
                throw new Exception("Failed to get format rule. " + e.Message);
            }
        }

        /// <summary>
        /// Checks IsMtype before touching ElementSelectorValue, so T and U rules are skipped rather
        /// than queried.
        /// </summary>
        public List<int> GetMElementSelectorValues()
        {
            try
            {
                List<int> selectorValues = new List<int>();
                foreach (FormatRule rule in m_rules)
                {
                    if(rule.IsMtype)
                        selectorValues.Add(rule.ElementSelectorValue);
                }

                return selectorValues;
            }
            catch (Exception e)
            {
                throw new Exception("Failed to get element selector values. " + e.Message);
            }
        }

        /// <summary>
        /// Queries every rule, so a single rule with a T selector or with no selector makes the
        /// whole call throw.
        /// </summary>
        public List<int> GetElementSelectorValues()
        {
            try
            {
                List<int> selectorValues = new List<int>();
                foreach (FormatRule rule in m_rules)
                {
                    selectorValues.Add(rule.ElementSelectorValue);
                }

                return selectorValues;
            }
            catch (Exception e)
            {
                throw new Exception("Failed to get element selector values. " + e.Message);
            }
        }
        #endregion Public Methods

        #region Properties

        public string FormatString
        {
            get { return m_formatString; }
        }

        public string StartCharacters
        {
            get { return m_startString; }
        }

        /// <summary>
        /// Returns the live list, so changes made by the caller alter this manager's rules.
        /// </summary>
        public List<FormatRule> Rules
        {
            get { return m_rules; }
        }

        #endregion Properties
        
    }

    #region FormatRule

    /// <summary>
    /// One parsed rule: at most one selector is set, formatters are kept in the order written, and
    /// the trailing text becomes the separator.
    /// </summary>
    public class FormatRule
    {
        private MSelector m_MSelector;
        private TSelector m_TSelector;
        private USelector m_USelector;
        private SpecialDataTypeFormatManager m_manager;
        private List<Formatter> m_formatters = new List<Formatter>();
        private string m_separatingString = "";

        #region Constructors
        public FormatRule(SpecialDataTypeFormatManager manager, string rule)
        {
            m_manager = manager;
            ParseRule(rule);
        }

        #endregion Constructors

        #region Private Methods

        private void ParseRule(string rule)
        {
            // Example: "[M:3][L:2,4][P:0]; " yields elements "[M:3]", "[L:2,4]", "[P:0]" and "; ",
            // giving M selector 3, an L and a P formatter, and separator "; ". A rule with no
            // characters gives no elements, so reading the first one throws.
            List<string> ruleElements = ParseRuleElements(rule);

            // first element is always either M, T or U
            string firstElement = ruleElements[0];
            char firstElementIdentifier = GetElementIdentifier(firstElement);
            string firstElementValue = GetElementValue(firstElement);

            // Identifiers other than M, T or U set no selector, and ElementSelectorValue then
            // throws.
            switch (firstElementIdentifier)
            {
                case 'M':
                    m_MSelector = new MSelector(firstElementValue);
                    break;
                case 'T':
                    m_TSelector = new TSelector(firstElementValue);
                    break;
                case 'U':
                    m_USelector = new USelector(firstElementValue);
                    break;
            }
            
            // then follow the formatting options
            for (int i = 0; i < ruleElements.Count; i++)
            {
                // Skips index 0, the selector, and the last index, the separator text; D and E
                // elements are accepted but produce no formatter, and unknown identifiers are
                // ignored.
                if (i != 0 && i != ruleElements.Count - 1)
                {
                    char elementIdentifier = GetElementIdentifier(ruleElements[i]);   
                    string elementValue = GetElementValue(ruleElements[i]);

                    Formatter formatter = null;

                    switch (elementIdentifier)
                    {
                        case 'D':
                            break;
                        case 'E':
                            break;
                        case 'L':
                            formatter = new LFormatter(elementValue);
                            m_formatters.Add(formatter);
                            break;
                        case 'C':
                            formatter = new CFormatter(elementValue);
                            m_formatters.Add(formatter);
                            break;
                        case 'F':
                            formatter = new FFormatter(elementValue);
                            m_formatters.Add(formatter);
                            break;
                        case 'P':
                            formatter = new PFormatter(elementValue);
                            m_formatters.Add(formatter);
                            break;
                        case 'B':
                            formatter = new BFormatter(elementValue);
                            m_formatters.Add(formatter);
                            break;
                    }
                }
            }

            // if exists the last string is the char that separates the values
            if ((ruleElements[ruleElements.Count - 1]).Length >= 1)
            {
                // Copies the text after the last ']' unchanged; a rule ending in ']' leaves the
                // separator empty.
                for(int i = 0;i < ruleElements[ruleElements.Count - 1].Length;i++)
                    m_separatingString += ruleElements[ruleElements.Count - 1][i];
            }
        }

        private List<string> ParseRuleElements(string rule)
        {
            try
            {
                List<string> ruleElements = new List<string>();
                string ruleElement = string.Empty;
                bool elementComplete = false;

                // Splits after each ']', so each bracketed element ends with ']'. Whatever follows
                // the last ']' becomes a final element, and when the rule ends with ']' that
                // element is the empty string. So a non-empty rule always ends with a separator
                // entry.
                for (int i = 0; i < rule.Length; i++)
                {
                    if (rule[i].Equals(']'))
                    {
                        ruleElement += rule[i];
                        elementComplete = true;
                    }
                    else
                        ruleElement += rule[i];

                    if (elementComplete)
                    {
                        ruleElements.Add(ruleElement);
                        ruleElement = string.Empty;
                        elementComplete = false;
                    }
                    // Last one doesn't have ]
                    if (i == rule.Length - 1)
                    {
                        ruleElements.Add(ruleElement);
                    }
                }

                return ruleElements;
            }
            catch (Exception e)
            {
                throw new Exception("Failed to parse rule elements from the rule string. " + e.Message );
            }
        }

        private char GetElementIdentifier(string element)
        {
            try
            {
                // Index 1 is the identifier and index 2 is skipped, e.g. "[L:2,4]" gives 'L'.
                if (element[0].Equals('['))
                    return element[1];
                else
                    throw new Exception("Invalid element format.");
            }
            catch (Exception e)
            {
                throw new Exception("Failed to get element, " + element + ", identifier. " + e.Message);
            }
        }

        private string GetElementValue(string element)
        {
            try
            {
                string value = string.Empty;
                if (element[0].Equals('['))
                {
                    // The value runs from index 3 to the first ']', e.g. "[L:2,4]" gives "2,4"; an
                    // empty value is rejected, so every selector and formatter receives at least
                    // one character.
                    for (int i = 3; i < element.Length; i++)
                    {
                        if (element[i].Equals(']'))
                            break;
                        value += element[i];
                    }
                    if (value.Equals(string.Empty))
                        throw new Exception("Value cannot be empty.");
                    else
                        return value;
                }
                else
                    throw new Exception("Invalid element format.");
            }
            catch( Exception e )
            {
                throw new Exception( "Failed to get element, " + element + ", value. " + e.Message );
            }
        }

        private int GetElementSelectorValue()
        {
            try
            {
                // Checks M, then T, then U; a T selector always throws NotImplementedException
                // here, which is rethrown with this method's message.
                if (m_MSelector != null)
                    return m_MSelector.ElementNumber;
                else if (m_TSelector != null)
                {
                    throw new NotImplementedException();
                }
                else if (m_USelector != null)
                    return m_USelector.ElementNumber;
                
                throw new Exception("Element selector not initialized, all selectors have value null.");
            }
            catch (Exception e )
            {
                throw new Exception("Failed to get element selector value. " + e.Message);
            }
        }

        private bool HasRuleFormatters()
        {
            try
            {
                if (m_formatters.Count > 0)
                    return true;
                else
                    return false;
            }
            catch (Exception e)
            {
                throw new Exception("Failed to check if rule has formatters. " + e.Message);
            }
        }

        private void PadToMinLength(ref string value)
        {
            try
            {
                int minLength = GetMinLength();
                char pad = GetPadCharacter();

                // Prepends the pad character until the length reaches the first L formatter's
                // minimum, e.g. "7" with minimum 3 and pad '0' becomes "007". It expects a value
                // shorter than the minimum, because the length test comes after each prepend.
                // Without an L formatter, GetMinLength throws.
                for (int i = 0; i < minLength; i++)
                {
                    value = pad + value;
                    if (value.Length == minLength)
                        break;
                }
            }
            catch (Exception e)
            {
                throw new Exception("Failed to pad to min length. " + e.Message);
            }
        }

        private char GetPadCharacter()
        {
            try
            {
                // The first P formatter's character wins; without one the pad is '0'.
                foreach (Formatter formatter in m_formatters)
                {
                    if (formatter is PFormatter)
                        return ((PFormatter)formatter).Character;
                }

                return '0';
            }
            catch (Exception e)
            {
                throw new Exception("Failed to get character from PFormatter. " + e.Message);
            }

        }

        #endregion Private Methods

        #region Public Methods

        public int ConvPairLinkAmount
        {
            get
            {
                // Counts C formatters, which is the range of valid numbers for GetConvPairLink.
                int count = 0;
                foreach (Formatter formatter in m_formatters)
                {
                    if (formatter is CFormatter)
                        count++;
                }
                return count;
            }
        }

        public bool GetConvPairLink(int number, ref int module, ref int table)
        {
            // number is 1-based over the C formatters in rule order, so 1 selects the first; zero,
            // negative or too large numbers return false and leave module and table untouched.
            int convPairCount = 0;
            foreach (Formatter formatter in m_formatters)
            {
                if (formatter is CFormatter)
                {
                    convPairCount++;
                    if (convPairCount == number)
                    {
                        module = ((CFormatter)formatter).Module;
                        table = ((CFormatter)formatter).Table;
                        return true;
                    }
                }
            }
            return false;
        }

        public int FormatLinkAmount
        {
            get
            {
                int count = 0;
                foreach (Formatter formatter in m_formatters)
                {
                    if (formatter is FFormatter)
                        count++;
                }
                return count;
            }
        }

        public bool GetFormatLink(int number, ref int module, ref int table, ref int row)
        {
            // Same 1-based counting as GetConvPairLink, over F formatters, and it also returns the
            // row.
            int formatLinkCount = 0;
            foreach (Formatter formatter in m_formatters)
            {
                if (formatter is FFormatter)
                {
                    formatLinkCount++;
                    if (formatLinkCount == number)
                    {
                        module = ((FFormatter)formatter).Module;
                        table = ((FFormatter)formatter).Table;
                        row = ((FFormatter)formatter).Row;
                        return true;
                    }
                }
            }
            return false;
        }


        public bool GetTextLink(ref int module, ref int table, ref int row)
        {
            // Only rules whose selector is T carry a text link; for M and U rules this returns
            // false and leaves the refs as passed.
            if (m_TSelector != null)
            {
                module = m_TSelector.Module;
                table = m_TSelector.Table;
                row = m_TSelector.Row;
                return true;
            }
            return false;
        }

        private int GetMinLength()
        {
            try
            {
                // Uses the first L formatter; a rule without one throws, which also makes padding
                // through a P formatter fail.
                foreach (Formatter formatter in m_formatters)
                {
                    if (formatter is LFormatter)
                        return ((LFormatter)formatter).Min;
                }
                throw new Exception("LFormatter not found.");
            }
            catch (Exception e)
            {
                throw new Exception("Failed to get min length from LFormatter. " + e.Message);
            }
        }

        public void FormatValue(ref string value)
        {
            try
            {
                // First pass, in the order the formatters were written. The first C formatter
                // replaces the numeric value with its text from the manager's conversion pair
                // table and returns at once, so no later base conversion and no length step run. A
                // missing table or text throws, as does any F formatter reached.
                foreach (Formatter formatter in m_formatters)
                {
                    if (formatter is CFormatter)
                    {
                        ConvPairTable table = null;
                        if (m_manager.ConversionPairs.GetConvPairTable(((CFormatter)formatter).Module,
                                                                       ((CFormatter)formatter).Table, 
                                                                       ref table))
                        {
                            string actualValue = string.Empty;
                            // Convert.ToInt32 throws for a value that isn't a decimal integer,
                            // e.g. one already turned into hex by an earlier B formatter.
                            if (table.GetText(Convert.ToInt32(value), ref actualValue))
                            {
                                value = actualValue;
                                return;
                            }
                            else
                                throw new Exception("Unable to get text from conversion pair table.");
                        }
                        else
                            throw new Exception("Conversion pair table, module " +
                                (((CFormatter)formatter).Module).ToString() + ", table " +
                                (((CFormatter)formatter).Table).ToString() + " not found.");
                    }
                    else if (formatter is FFormatter)
                    {
                        throw new NotImplementedException("F-Formatter not implemented.");
                    }
                    else if (formatter is BFormatter)
                    {
                        int baseNumber = 0;
                        baseNumber = ((BFormatter)formatter).BaseNumber;
                        switch (baseNumber)
                        {
                            case 2:
                                break;
                            case 8:
                                break;
                            case 10:
                                break;
                            case 16:
                                break;
                            default:
                                throw new Exception(baseNumber.ToString() + " is not a valid base number.");
                        }
                        // BFormatter has already limited the base to 2, 8, 10 or 16; e.g. "255"
                        // with base 16 gives "ff", upper-cased to "FF", and a negative value comes
                        // out as two's complement digits.
                        value = Convert.ToString(Convert.ToInt64(value), baseNumber).ToUpper();
                    }
                }

                // Second pass: the first L formatter pads short values, keeps only the rightmost
                // Max characters of long ones, and then ends the pass; a P formatter met before it
                // pads to the L minimum, and one after it is never reached.
                foreach (Formatter formatter in m_formatters)
                {
                    if (formatter is LFormatter)
                    {
                        int minLength = ((LFormatter)formatter).Min;
                        int maxLength = ((LFormatter)formatter).Max;

                        if (value.Length < minLength)
                            PadToMinLength(ref value);
                        if (value.Length > maxLength)
                            value = value.Substring(value.Length - maxLength);

                        break;
                    }
                    else if (formatter is PFormatter)
                    {
                        if (value.Length < GetMinLength())
                            PadToMinLength(ref value);
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure, including the inner ones, is rethrown as a plain Exception with
                // this prefix, so the original exception type is lost.
                throw new Exception("Failed to format value. " + e.Message);
            }
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// Computed on each read, and throws for a T selector or a rule without a selector.
        /// </summary>
        public int ElementSelectorValue
        {
            get { return GetElementSelectorValue(); }
        }

        public bool IsMtype
        {
            get
            {
                if (m_MSelector != null)
                    return true;
                else
                    return false;
            }
        }

        public bool HasFormatters
        {
            get { return HasRuleFormatters(); }
        }

        public ConvPairTable GetConvPairtable
        {
            get
            {
                // Returns the table of the first C formatter whose module and table exist in the
                // manager's storage, skipping C formatters whose table is missing; returns null if
                // none is found.
                foreach (Formatter formatter in m_formatters)
                {
                    if (formatter is CFormatter)
                    {
                        ConvPairTable table = null;
                        if (m_manager.ConversionPairs.GetConvPairTable(((CFormatter)formatter).Module,
                                                                       ((CFormatter)formatter).Table,
                                                                       ref table))
                        {
                            return table;
                        }
                    }
                }
                return null;
            }
        }

        public string SeparatingString
        {
            get { return m_separatingString; }
        }

        #endregion Public Properties
    }

    #endregion FormatRule

    #region Element selectors
    internal class MSelector
    {
        private int m_elementNumber;

        public MSelector(string number)
        {
            // Takes the decimal element number from the element value; non-numeric text throws.
            if (!int.TryParse(number, out m_elementNumber))
            {
                throw new Exception("Failed to parse " + number + " to integer.");
            }
        }

        public int ElementNumber
        {
            get { return m_elementNumber; }
        }
    }

    internal class TSelector
    {
        private int m_module;
        private int m_table;
        private int m_row;

        public TSelector(string mtr)
        {
            // mtr is 99, 99, xxx where 99 and variables separated by ',' can be up to 3 characters

            char[] seps = { ',' };

            // Empty entries are dropped, so "1,,2,3" still gives three parts, while two or four
            // parts throw.
            string[] mtrSplit = mtr.Split(seps, StringSplitOptions.RemoveEmptyEntries);
            if (mtrSplit.Length != 3)
                throw new Exception("Invalid MTR link. Found " + mtrSplit.Length.ToString() + " elements from the MTR link (3 expected).");
            
            if (!int.TryParse(mtrSplit[0], out m_module))
                throw new Exception("Failed to parse module. Given string was " + mtrSplit[0] + ".");
            if (!int.TryParse(mtrSplit[1], out m_table))
                throw new Exception("Failed to parse module. Given string was " + mtrSplit[1] + ".");
            if (!int.TryParse(mtrSplit[2], out m_row))
                throw new Exception("Failed to parse module. Given string was " + mtrSplit[2] + ".");
        }
        public int Module
        {
            get { return m_module; }
        }

        public int Table
        {
            get { return m_table; }
        }

        public int Row
        {
            get { return m_row; }
        }
    }

    internal class USelector
    {
        private int m_elementNumber;

        public USelector(string number)
        {
            if (!int.TryParse(number, out m_elementNumber))
            {
                throw new Exception("Failed to parse " + number + " to integer.");
            }
        }

        public int ElementNumber
        {
            get { return m_elementNumber; }
        }
    }
    #endregion Element selectors

    #region Formatters

    /// <summary>
    /// Empty base type; FormatRule picks its behaviour by testing each formatter's concrete type.
    /// </summary>
    internal class Formatter
    {

    }

    internal class LFormatter : Formatter
    {
        private int m_min;
        private int m_max;


        public LFormatter(string minMax)
        {
            // miMm is c,c where c can be up to 3 characters

            char[] seps = { ',' };
            // Example: "2,4" gives Min 2 and Max 4, which FormatValue uses to pad and to trim.
            string[] minMaxSplit = minMax.Split(seps, StringSplitOptions.RemoveEmptyEntries);
            if(minMaxSplit.Length != 2)
                throw new Exception("Invalid min and max length. Found " + minMaxSplit.Length.ToString() + " elements from the minmax string (2 expected).");

            if(!int.TryParse(minMaxSplit[0], out m_min))
                throw new Exception("Failed to parse min value. Given string was " + minMaxSplit[0] + ".");
            if(!int.TryParse(minMaxSplit[1], out m_max))
                throw new Exception("Failed to parse max value. Given string was " + minMaxSplit[1] + ".");
        }
      
        public int Min
        {
            get { return m_min; }
        }

        public int Max
        {
            get { return m_max; }
        }
    }

    internal class CFormatter : Formatter
    {
        private int m_module;
        private int m_table;


        public CFormatter(string mt)
        {
            // mt is c,c where c can be up to 3 characters
            char[] seps = { ',' };
            // Example: "3,12" links to conversion pair table module 3, table 12 in the manager's
            // storage.
            string[] mtSplit = mt.Split(seps, StringSplitOptions.RemoveEmptyEntries);
            if (mtSplit.Length != 2)
                throw new Exception("Invalid module and table. Found " + mtSplit.Length.ToString() + " elements from the module,table string (2 expected).");

            if (!int.TryParse(mtSplit[0], out m_module))
                throw new Exception("Failed to parse module value. Given string was " + mtSplit[0] + ".");
            if (!int.TryParse(mtSplit[1], out m_table))
                throw new Exception("Failed to parse table value. Given string was " + mtSplit[1] + ".");
        }
        public int Module
        {
            get { return m_module; }
        }

        public int Table
        {
            get { return m_table; }
        }
    }

    internal class FFormatter : Formatter
    {
        private int m_module;
        private int m_table;
        private int m_row;

        public FFormatter(string mtr)
        {
            // mtr is c,c,c where c can be up to 3 characters
            char[] seps = { ',' };
            // Three comma-separated integers, module, table and row, split the same way as in
            // TSelector.
            string[] mtrSplit = mtr.Split(seps, StringSplitOptions.RemoveEmptyEntries);
            if (mtrSplit.Length != 3)
                throw new Exception("Invalid MTR-index. Found " + mtrSplit.Length.ToString() + " elements from the module,table string (3 expected).");

            if (!int.TryParse(mtrSplit[0], out m_module))
                throw new Exception("Failed to parse module value. Given string was " + mtrSplit[0] + ".");
            if (!int.TryParse(mtrSplit[1], out m_table))
                throw new Exception("Failed to parse table value. Given string was " + mtrSplit[1] + ".");
            if (!int.TryParse(mtrSplit[2], out m_row))
                throw new Exception("Failed to parse row value. Given string was " + mtrSplit[2] + ".");
        }
        public int Module
        {
            get { return m_module; }
        }

        public int Table
        {
            get { return m_table; }
        }

        public int Row
        {
            get { return m_row; }
        }
    }


    internal class PFormatter : Formatter
    {
        private char m_char = '0';
        public PFormatter(string character)
        {
            // Only a single character is accepted; the parser never passes an empty value, so
            // character[0] exists on that path.
            if (character.Length > 1)
                throw new Exception("PFormatter character " + character + " is too long.");
            
            m_char = character[0];
        }

        public char Character
        {
            get { return m_char; }
        }
    }

    internal class BFormatter : Formatter
    {
        private int m_num;

        public BFormatter(string num)
        {
            // Accepts only bases 2, 8, 10 and 16, the set that Convert.ToString(long, int)
            // supports.
            if (!int.TryParse(num, out m_num))
                throw new Exception("Failed to parse base number from string " + num + ".");

            switch (m_num)
            {
                case 2:
                    break;
                case 8:
                    break;
                case 10:
                    break;
                case 16:
                    break;
                default:
                    throw new Exception("Invalid base number.");                    
            }
        }
        public int BaseNumber
        {
            get { return m_num; }
        }
    }

   
    #endregion Formatters
}
