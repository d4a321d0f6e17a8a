/*
 * Maps integer values to display texts and visible-lock strings for one module/table pair. It uses
 * three Hashtables that share one key, which AddPair takes from the value's hash code, and for an
 * int that key is the value itself. Lookups in either direction scan all keys and return on the
 * first match in Hashtable order. So when several values share a text, GetValue returns whichever
 * of them comes first. GetTexts resolves each stored value back through GetText.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CommUtils
{
    [Serializable]
    public class ConvPairTable
    {
        // table values

        private int m_moduleID;
        private int m_tableID;

        /// <summary>
        /// All three tables use the key AddPair computes, and AddPair writes every key into all
        /// three, so a key found in the values table is also in the other two.
        /// </summary>
        private Hashtable ConvPairTableValues = new Hashtable();
        private Hashtable ConvPairTableTexts = new Hashtable();
        private Hashtable ConvPairTableVisibleLocks = new Hashtable();	    		

        #region Constructors

        public ConvPairTable(int moduleID, int tableID)
        {
            m_moduleID = moduleID;
            m_tableID = tableID;
        }

        #endregion Constructors		

        /// <summary>
        /// Finds the first match in the conversionpair table for the given value.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="text"></param>
        /// <returns></returns> 
        #region Public Methods

        public bool GetText(int value, ref string text)
        {            
            // Reports false and leaves text unchanged when no stored value equals the argument;
            // Equals compares the boxed int with the boxed argument, so only an int with the same
            // value matches.
            foreach (int key in ConvPairTableValues.Keys)
            {
                if (ConvPairTableValues[key].Equals(value) && ConvPairTableTexts.Contains(key))
                {
                    text = (string)ConvPairTableTexts[key];
                    return true;
                }
            }

            return false;
        }

        public string GetVisibleLock(int value)
        {
            // Returns an empty string both when the value is unknown and when its lock was stored
            // as empty.
            foreach (int key in ConvPairTableValues.Keys)
            {
                if (ConvPairTableValues[key].Equals(value) && ConvPairTableVisibleLocks.Contains(key))
                {
                    return (string)ConvPairTableVisibleLocks[key];
                }
            }

            return string.Empty;
        }

        public bool IsVisible(int value)
        {
            foreach (int key in ConvPairTableValues.Keys)
            {
                // A value counts as hidden only when its lock is something other than "0" or the
                // empty string; unknown values and values whose lock is "0" are visible.
                if (ConvPairTableValues[key].Equals(value) && ConvPairTableVisibleLocks.Contains(key))
                    if (!ConvPairTableVisibleLocks[key].Equals("0") && !ConvPairTableVisibleLocks[key].Equals(""))
                        return false;
            }

            return true;
        }

        public bool GetValue(string text, ref int value)
        {
            foreach (int key in ConvPairTableTexts.Keys)
            {
                // On a text match, value is set from the values table; with no match, value keeps
                // what the caller passed and the result is false.
                if (ConvPairTableTexts[key].Equals(text) && ConvPairTableValues.Contains(key))
                {
                    value = (int)ConvPairTableValues[key];
                    return true;
                }
            }
            return false;
        }

        public List<int> GetValues()
        {
            List<int> values = new List<int>();

            foreach (int value in ConvPairTableValues.Values)
            {
                values.Add(value);
            }

            return values;
        }

        public List<string> GetTexts()
        {
            List<string> texts = new List<string>();
            string text = string.Empty;

            // Each stored value is translated back through GetText, so the list holds one text per
            // stored value.
            foreach (int value in ConvPairTableValues.Values)
            {
                if (GetText(value, ref text))
                    texts.Add(text);
            }
            return texts;
        }

        public void AddPair(int value, string text, string visibleLock)
        {
            // Int32.GetHashCode returns the value itself, so each distinct value gets its own
            // entry, and adding it again overwrites its text, lock and value.
            int key = value.GetHashCode();
            if (ConvPairTableTexts.Contains(key))
            {
                ConvPairTableTexts.Remove(key);
                ConvPairTableTexts.Add(key, text);
                ConvPairTableVisibleLocks.Remove(key);
                ConvPairTableVisibleLocks.Add(key, visibleLock);
            }
            else
            {
                ConvPairTableTexts.Add(key, text);
                ConvPairTableVisibleLocks.Add(key, visibleLock);
            }
            if (ConvPairTableValues.Contains(key))
            {
                ConvPairTableValues.Remove(key);
                ConvPairTableValues.Add(key, value);
            }
            else
                ConvPairTableValues.Add(key,value);
        }
        #endregion Public Methods

        #region Public Properties

        public int Module
        {
            get 
            { 
                return m_moduleID; 
            }
            set 
            { 
                m_moduleID = value; 
            }
        }

        public int Table
        {
            get 
            { 
                return this.m_tableID; 
            }
            set
            {
                this.m_tableID = value;
            }
        }

        #endregion Public Properties
    }
}
