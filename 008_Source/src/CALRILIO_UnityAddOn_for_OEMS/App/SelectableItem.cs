/*
 * Wraps one ConfigNode as a bindable checkbox or radio item, copying the node's checked, radio,
 * editable, locked and hidden flags at construction. Setting Selected writes the value back to the
 * node. For selected radio items it also raises SelectionChanged with the item. It mirrors the
 * value onto an optional linked item and raises PropertyChanged for Selected and Visibility.
 * RadioVisibility and CheckBoxVisibility let a view show only the control that matches the item's
 * kind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.IO;

namespace App
{
    public class SelectableItem : INotifyPropertyChanged
    {
        public delegate void ItemSelectedHandler(SelectableItem item);

        /// <summary>
        /// Backing delegate for SelectionChanged; the explicit add and remove accessors combine
        /// handlers into it.
        /// </summary>
        ItemSelectedHandler selectionChanged;
        ConfigNode folder;
        bool selected;
        bool enabled;
        bool radio;
        int radioGroupNumber;
        Visibility visibility;
        string textValue;
        string extraTextValue;
        /// <summary>
        /// Linked item whose Selected is kept equal to this item's Selected.
        /// </summary>
        App.SelectableItem optional;
        PropertyChangedEventHandler propertyChanged;
        public event ItemSelectedHandler SelectionChanged
        {
            add { selectionChanged = (SelectableItem.ItemSelectedHandler)Delegate.Combine(selectionChanged, value); }
            remove { selectionChanged = (SelectableItem.ItemSelectedHandler)Delegate.Remove(selectionChanged, value); }
        }

        /// <summary>
        /// Selected is assigned before radio is set, so a checked radio node raises no
        /// SelectionChanged here; the assignment still writes IsChecked back and updates
        /// optionalItem. Radio items stay enabled whatever IsEditable says, while IsLocked forces
        /// any item to disabled.
        /// </summary>
        public SelectableItem(ConfigNode node, App.SelectableItem optionalItem)
        {
            enabled = (0 != 1);
            textValue = String.Empty;
            extraTextValue = String.Empty;
            folder = node;
            optional = optionalItem;
            Selected = node.IsChecked;
            if (node.IsRadio)
            {
                radio = (0 != 1);
                radioGroupNumber = node.RadioGroup;
            }
            else
                Enabled = node.IsEditable;

            if (node.IsLocked)
                Enabled = 0 != 0;
            // Visibility starts at its default, Visible, so only hidden nodes change it.
            if (node.Hidden)
                Visibility = Visibility.Hidden;
        }
        /// -------------------------------- Private Methods -------------------------------

        private string FindModulePath()
        {
            // Returns the Path of the first ModuleItem child, or an empty string when the node has
            // none.
            string b = string.Empty;
            foreach (ConfigItem vcxitem in folder.Children)
            {
                if (vcxitem is ModuleItem)
                {
                    b = ((ModuleItem)vcxitem).Path;
                    break;
                }
            }
            return b;
        }

        private void UpdateText(string value)
        {
        }

        /// -------------------------------- Public Methods --------------------------------
        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                folder.IsChecked = value;
                // Only selecting a radio item raises SelectionChanged; clearing one does not.
                if (selected)
                    if (true == radio)
                        if (null != selectionChanged)
                            selectionChanged(this);
                // The inequality check ends the mutual update when two items name each other as
                // Optional: the second call finds the values already equal.
                if (optional != null)
                    if (optional.Selected != value)
                        optional.Selected = value;
                OnPropertyChanged("Selected");
                OnPropertyChanged("Visibility");
            }
        }
        public int RadioGroupNumber
        {
            get { return radioGroupNumber; }
        }
        /// <summary>
        /// Copies value into Selected only for enabled, visible checkbox items; radio, disabled or
        /// hidden items ignore it.
        /// </summary>
        public void NotifyEnabled(bool value)
        {
            if (enabled)
                if (false == radio)
                    if (Visibility.Visible == visibility)
                        Selected = value;
        }

        public System.Windows.Visibility Visibility
        {
            get { return visibility; }
            // Raises no PropertyChanged, so bindings see a new value only when Selected next
            // raises "Visibility".
            set { visibility = value; }
        }
        public System.Windows.Visibility RadioVisibility
        {
            get
            {
                // Checkbox items report Collapsed, and CheckBoxVisibility does the reverse, so at
                // most one of the two controls shows.
                if (false == radio) return System.Windows.Visibility.Collapsed;
                return visibility;
            }
        }
        public System.Windows.Visibility CheckBoxVisibility
        {
            get
            {
                if (true == radio) return System.Windows.Visibility.Collapsed;
                return visibility;
            }
        }
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
        public string PackageName
        {
            get { return folder.Package.PackageName; }
        }
        public bool Radio
        {
            get { return radio; }
        }
        public string ModulePath
        {
            // Searches the node's children again on each read.
            get { return FindModulePath(); }
        }
        public ConfigNode VCXFolder
        {
            get { return folder; }
        }
        public App.SelectableItem Optional
        {
            get { return optional; }
            set { optional = value; }
        }
        private void OnPropertyChanged(String propertyName)
        {
            // Does nothing until a PropertyChanged handler has been added.
            if (null != propertyChanged)
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(propertyChanged, value); }
            remove { propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(propertyChanged, value); }
        }
    }
}
