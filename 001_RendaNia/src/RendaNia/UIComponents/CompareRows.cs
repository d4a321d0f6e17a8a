/*
 * Holds rows that compare a named old value with a new value, and picks a tooltip text for each
 * row that describes its state. ApplyTooltips fills any empty tooltip text on a row with the
 * collection's defaults before adding it; rows added with plain Add keep whatever texts they
 * carry. Each row derives its state from its two values alone.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;

namespace RendaNia.UIComponents
{
    [Serializable]
    public class CompareRows : ObservableCollection<CompareRow>
    {
        #region Private Data Members

        /// <summary>
        /// Defaults used by ApplyTooltips; the three-argument constructor replaces them.
        /// </summary>
        private string m_differenceTooltiptext = "Values different";
        private string m_noDifferenceTooltipText = "Values the same";
        private string m_missingTooltipText = "Baseline to diff against is missing";

        #endregion

        #region c'tor
        public CompareRows()
        { }

        public CompareRows(string differenceTooltipText, string noDifferenceTooltipText, string missingTooltipText)
        {
            m_differenceTooltiptext = differenceTooltipText;
            m_noDifferenceTooltipText = noDifferenceTooltipText;
            m_missingTooltipText = missingTooltipText;
        }
        #endregion

        /// <summary>
        /// A null or empty text on the row counts as unset, while texts already on the row are
        /// kept; the row object itself is modified before being added.
        /// </summary>
        public void ApplyTooltips(CompareRow newItem)
        {
            if (string.IsNullOrEmpty(newItem.DifferenceTooltipText))
                newItem.DifferenceTooltipText = m_differenceTooltiptext;

            if (string.IsNullOrEmpty(newItem.NoDifferenceTooltipText))
                newItem.NoDifferenceTooltipText = m_noDifferenceTooltipText;

            if (string.IsNullOrEmpty(newItem.MissingTooltipText))
                newItem.MissingTooltipText = m_missingTooltipText;

            base.Add(newItem);
        }
    }

    [Serializable]
    public class CompareRow
    {
        #region c'tors
        public CompareRow(string name, string oldValue, string newValue)
        {
            Name = name;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public CompareRow(string name, string oldValue, string newValue, string differenceTooltipText, string noDifferenceTooltipText, string missingTooltipText)
            : this(name, oldValue, newValue)
        {
            DifferenceTooltipText = differenceTooltipText;
            NoDifferenceTooltipText = noDifferenceTooltipText;
            MissingTooltipText = missingTooltipText;
        }
        #endregion

        #region Properties
        /// <summary>
        /// These values are set only through the constructors.
        /// </summary>
        public string Name {get; private set;}
        public string OldValue { get; private set; }
        public string NewValue { get; private set; }

        public bool Differences
        {
            get
            {
                // Plain ordinal string comparison, so "A" and "a" differ, and null differs from an
                // empty string.
                return OldValue != NewValue;
            }
        }

        public bool OtherMissing
        {
            get
            {
                // True when either side is null or empty, including when both are.
                if (string.IsNullOrEmpty(OldValue))
                    return true;
                else if (string.IsNullOrEmpty(NewValue))
                    return true;

                return false;
            }
        }

        public string DifferenceTooltipText {get; set;}
        public string NoDifferenceTooltipText {get; set;}
        public string MissingTooltipText { get; set; }

        public string StateText 
        {
            get
            {
                // Missing takes precedence over difference: old "5" with new "" gives
                // MissingTooltipText, old "5" with new "6" gives DifferenceTooltipText, and equal
                // non-empty values give NoDifferenceTooltipText.
                if (OtherMissing)
                    return MissingTooltipText;

                if (Differences)
                    return DifferenceTooltipText;

                return NoDifferenceTooltipText;
            }
        }
        #endregion
    }
}
