using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace RendaNia.UIComponents
{
    /// <summary>
    /// Editable ComboBox that filters the default view of its ItemsSource to items starting with
    /// the typed text.
    /// </summary>
    public class AutoCompleteComboBox : ComboBox
    {
        #region Item selected event.

        public delegate void ItemSelectedEvent(object sender, object selectedItem);
        public event ItemSelectedEvent ItemSelected;

        #endregion

        /// <summary>
        /// Set by Escape and cleared by any other key or by opening the drop-down. While set,
        /// closing the drop-down raises no ItemSelected.
        /// </summary>
        private bool _userCancelled;
        /// <summary>
        /// The text box selection is captured on key up so FilterPredicate can ignore an
        /// auto-completed tail.
        /// </summary>
        private int _start;
        private int _length;

        private TextBox EditableTextBox
        {
            get
            {
                // This is null before the template is applied or when the template has no such
                // part.
                return (TextBox)GetTemplateChild("PART_EditableTextBox");
            }
        }

        public AutoCompleteComboBox()
        {
            IsEditable = true;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            DropDownClosed += new EventHandler(AutoCompleteComboBox_DropDownClosed);
            DropDownOpened += new EventHandler(AutoCompleteComboBox_DropDownOpened);
            EditableTextBox.KeyUp += new KeyEventHandler(EditableTextBox_KeyUp);
        }

        private void EditableTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Navigation, Escape and Return are excluded so moving through the list or confirming
            // does not re-filter.
            if (e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.Escape && e.Key != Key.Return)
            {
                _start = ((TextBox)e.OriginalSource).SelectionStart;
                _length = ((TextBox)e.OriginalSource).SelectionLength;
                RefreshFilter();
            }
        }

        void AutoCompleteComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // If user did not cancelled the selection and selected item is not null, notify event raiser.
            if (!_userCancelled && SelectedItem != null && ItemSelected != null)
            {
                ItemSelected(this, SelectedItem);
                // Clearing after the notification empties the text and shows every item again for
                // the next search.
                ClearFilter();
            }
        }

        void AutoCompleteComboBox_DropDownOpened(object sender, EventArgs e)
        {
            _userCancelled = false;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape resets the filter before the base class handles the key.
                ClearFilter();
                _userCancelled = true;
            }
            else
            {
                _userCancelled = false;
            }

            base.OnPreviewKeyDown(e);
        }

        private void RefreshFilter()
        {
            if (ItemsSource != null)
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource);
                view.Refresh();
                // The drop-down is opened so the filtered matches are visible while typing.
                IsDropDownOpen = true;
                FixSelection();
            }
        }

        private void FixSelection()
        {
            if (EditableTextBox.Text.Length != 0)
            {
                // When the whole text is selected, the next keystroke would replace all of it.
                // Moving the selection start keeps the first character.
                if (EditableTextBox.Text.Length == EditableTextBox.SelectionLength)
                {
                    EditableTextBox.SelectionStart = 1;
                }
            }
        }

        private void ClearFilter()
        {
            Text = string.Empty;
            _start = 0;
            _length = 0;
            if (ItemsSource != null)
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource);
                view.Refresh();
            }
        }

        /// <summary>
        /// Filter predicate.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool FilterPredicate(object value)
        {
            // If value is null, return false.
            if (value == null)
            {
                return false;
            }

            // If length of inputted text is 0, return true.
            if (Text.Length == 0)
            {
                return true;
            }
            
            // Set filtered text to inputted text.
            string filteredText = Text;

            // If the selection reaches the end of the text, filter only with the text before the selection.
            if (_length > 0 && _start + _length == Text.Length)
            {
                // This drops the auto-completed tail. Typed "ab" completed to "abcd" with "cd"
                // selected gives _start 2 and _length 2; since 2 + 2 = 4, the filter uses "ab".
                filteredText = filteredText.Substring(0, _start);
            }

            // Get text path. Used to search certain objects based on given property.
            string propertyName = TextSearch.GetTextPath(this);
            // TextPath defaults to an empty string, so without it, or when the property does not
            // exist, matching falls back to the item's ToString.
            if (propertyName != string.Empty)
            {
                // Get info of the object based on the property name.
                PropertyInfo pi = value.GetType().GetProperty(propertyName);
                if (pi != null)
                {
                    // Check if property value starts with inputted text.
                    object propertyValue = pi.GetValue(value, null);
                    // The comparison is case-sensitive under the current culture.
                    return propertyValue != null && propertyValue.ToString().StartsWith(filteredText, false, CultureInfo.CurrentCulture);
                }
            }

            // Check if value starts with inputted text.
            return value.ToString().StartsWith(filteredText, false, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The default view is shared by everything bound to the same collection, so this filter
        /// applies there too. Removing it from the old source stops that collection being filtered.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // If new value is found, apply filter to it.
            if (newValue != null)
            {
                // Get collection view.
                ICollectionView view = CollectionViewSource.GetDefaultView(newValue);
                // Add filter predicate.
                view.Filter += FilterPredicate;
            }

            // If old value is found, remove applied filter from it.
            if (oldValue != null)
            {
                // Get collection view.
                ICollectionView view = CollectionViewSource.GetDefaultView(oldValue);
                // Remove filter predicate.
                view.Filter -= FilterPredicate;
            }

            // Notify base class that items source has changed.
            base.OnItemsSourceChanged(oldValue, newValue);
        }
    }
}
