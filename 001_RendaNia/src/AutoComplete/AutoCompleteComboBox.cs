/*
 * Editable combo box that filters its items source as the user types and reports a chosen item
 * through ItemSelected. Each key release other than an arrow key stores the text box selection,
 * refreshes the source's default collection view, and opens the drop-down. The view's filter
 * predicate keeps only items whose display text contains the typed text. When the drop-down closes
 * with an item selected, ItemSelected is raised and the text and filter are cleared, unless Enter
 * was the last key pressed. Enter clears the text and filter straight away and flags the next
 * close to raise nothing.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using System.Reflection;

namespace App
{
    public class AutoCompleteComboBox : ComboBox
    {
        /// <summary>
        /// Selection start and length recorded on key up; ClearFilter sets both to -1 so no text is
        /// trimmed before matching.
        /// </summary>
        private int _cursorPosition;
        private int _cursorLength;
        /// <summary>
        /// Set by Enter and reset by any other key or by opening the drop-down; while set, closing
        /// the drop-down does not raise ItemSelected.
        /// </summary>
        private bool _isKeyboardNavigation;

        public AutoCompleteComboBox() : base()
        {
            // Turns off the built-in text search, so item matching comes only from the view
            // filter.
            IsTextSearchEnabled = false;
        }
        public delegate void ItemSelectedHandler(object sender, object selectedItem);

        public event ItemSelectedHandler ItemSelected;

        /// <summary>
        /// Looked up from the template on every access, so it is only available after the template
        /// has been applied.
        /// </summary>
        private TextBox EditableTextBox
        {
            get
            {
                return (TextBox)GetTemplateChild("PART_EditableTextBox");
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            DropDownClosed += new EventHandler(AutoCompleteComboBox_DropDownClosed);
            DropDownOpened += new EventHandler(AutoCompleteComboBox_DropDownOpened);
            // Hooked here because the editable text box only exists once the template is applied.
            EditableTextBox.KeyUp += new KeyEventHandler(EditableTextBox_KeyUp);
        }


        private void EditableTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Arrow keys move through the list without refiltering it.
            if (e.Key != Key.Down && e.Key != Key.Up && e.Key != Key.Left && e.Key != Key.Right)
            {
                // The selection is stored before the refresh because ItemContainsText reads it
                // while the view re-runs the filter.
                _cursorPosition = ((TextBox)sender).SelectionStart;
                _cursorLength = ((TextBox)sender).SelectionLength;
                RefreshFilter();
            }
        }

        void AutoCompleteComboBox_DropDownClosed(object sender, EventArgs e)
        {
            if (!_isKeyboardNavigation)
            {
                // Nothing is raised or cleared when no item is selected or nobody listens.
                if (SelectedItem != null && ItemSelected != null)
                {
                    ItemSelected(this, SelectedItem);
                    ClearFilter();
                }
            }
        }

        void AutoCompleteComboBox_DropDownOpened(object sender, EventArgs e)
        {
            _isKeyboardNavigation = false;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Enter clears the text and filter at once, so the following drop-down close is
            // flagged to skip ItemSelected.
            if (e.Key == Key.Enter)
            {
                ClearFilter();
                _isKeyboardNavigation = true;
            }
            else
                _isKeyboardNavigation = false;

            base.OnPreviewKeyDown(e);
        }

        private void RefreshFilter()
        {
            if (ItemsSource != null)
            {
                // Refresh re-evaluates ItemContainsText for every item in the source's default
                // view.
                ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource);
                view.Refresh();
                IsDropDownOpen = true;
                SelectApropriateItem();
            }
        }

        private void SelectApropriateItem()
        {
            String textboxValue = EditableTextBox.Text;
            // Only when the whole non-empty text is selected is the selection start moved to index
            // 1.
            if (textboxValue.Length != 0 && textboxValue.Length == EditableTextBox.SelectionLength)
            {
                EditableTextBox.SelectionStart = 1;
            }
        }

        private void ClearFilter()
        {
            Text = string.Empty;
            _cursorPosition = -1;
            _cursorLength = -1;
            ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource);
            // The null check covers an items source with no default view.
            if (view != null)
                view.Refresh();
        }

        private bool ItemContainsText(object obj)
        {
            // A null item or an empty text always passes, so clearing the text shows the whole
            // list.
            if (obj == null)
                return true;

            if (EditableTextBox.Text.Length == 0)
                return true;
            
            string textData = EditableTextBox.Text;
            
            // A selection reaching the end of the text is dropped before matching; for example,
            // text "Berlin" with position 3 and length 3 (3 + 3 = 6) matches on "Ber".
            if (_cursorLength > 0)
            {
                if (_cursorPosition + _cursorLength == EditableTextBox.Text.Length)
                    textData = textData.Remove(_cursorPosition, _cursorLength);
            }
            
            // With no DisplayMemberPath, or a path that is not a property name on the item's type,
            // the item's ToString is searched instead; every match is a case-insensitive substring
            // test in the current culture.
            string itemData = DisplayMemberPath;

            if (string.IsNullOrEmpty(itemData))
                return obj.ToString().IndexOf(textData, 0, obj.ToString().Length, StringComparison.CurrentCultureIgnoreCase) > -1;
            else
            {
                Type type = obj.GetType();
                PropertyInfo propertyInfo = type.GetProperty(itemData);
                if (propertyInfo != null)
                    return Convert.ToString(propertyInfo.GetValue(obj, null)).IndexOf(textData, 0, Convert.ToString(propertyInfo.GetValue(obj, null)).Length, StringComparison.CurrentCultureIgnoreCase) > -1;
            }

            return obj.ToString().IndexOf(textData, 0, obj.ToString().Length, StringComparison.CurrentCultureIgnoreCase) > -1;
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (newValue != null)
            {
                ICollectionView vw = CollectionViewSource.GetDefaultView(newValue);
                // The filter is attached to the new source's default view, and an equal delegate
                // (same method and instance) is removed from the old one, so this combo filters
                // only its current source.
                vw.Filter += new Predicate<object>(ItemContainsText);
            }

            if (oldValue != null)
            {
                ICollectionView vw = CollectionViewSource.GetDefaultView(oldValue);
                vw.Filter -= new Predicate<object>(ItemContainsText);
            }

            base.OnItemsSourceChanged(oldValue, newValue);
        }
    }
}
