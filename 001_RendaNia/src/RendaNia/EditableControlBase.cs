/*
 * Builds a small WPF editing widget that is not itself a control: a Grid holding a TextBlock, a
 * TextBox and a ComboBox in the same cell, with only one of them visible at a time. Which child
 * shows follows CurrentControl, whose setter raises PropertyChanged for the three visibility
 * properties that data triggers in each child's style are bound to. SetMode switches between
 * display, edit and choice, fills the newly shown child from virtual getters that derived classes
 * override, and raises EditingChanged. The input handlers call SetMode and raise ValueChanged.
 * IsLocked is held for the duration of SetMode so that events fired by its own changes are
 * ignored.
 */
namespace App
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Shapes;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Derived classes implement Commit and override the getters that supply the displayed, edited
    /// and chosen values. The base getters return empty strings or null.
    /// </summary>
    public abstract class EditableControlBase : INotifyPropertyChanged
    {
        #region Control_Variables
        /// <summary>
        /// Set while SetMode runs. Every input handler except the combo box key handler returns
        /// early while it is set, so focus, selection and text changes caused by SetMode itself do
        /// not start another switch or raise ValueChanged.
        /// </summary>
        protected bool IsLocked;
        /// <summary>
        /// Only the click handler on the display text reads this; it is changed through the
        /// write-only EditingAllowed property.
        /// </summary>
        protected bool AllowEditing;
        /// <summary>
        /// Fixed at 10 by both constructors. It caps the edit box length and, multiplied by
        /// FontSize, sets both editor widths.
        /// </summary>
        private readonly int m_MaximumCharCount;
        /// <summary>
        /// Default is 12. The double constructor replaces it before the children are built, because
        /// the text block font size and the editor widths are read from it only once, at creation.
        /// </summary>
        protected double FontSize = 12;
        private EditMode m_CurrentControl;
        #endregion

        #region Events
        public delegate void ValueChangedHandler(object sender, String value);
        private ValueChangedHandler EV_TextUpdateEventHandler;
        public event ValueChangedHandler ValueChanged
        {
            // Synchronized on an instance accessor locks on the instance, so concurrent subscribe
            // and unsubscribe calls cannot lose a handler while the combined delegate is rebuilt;
            // the other two events use the same pattern.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                EV_TextUpdateEventHandler = (ValueChangedHandler)System.Delegate.Combine(EV_TextUpdateEventHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                EV_TextUpdateEventHandler = (ValueChangedHandler)System.Delegate.Remove(EV_TextUpdateEventHandler, value);
            }
        }

        /// <summary>
        /// Raised by SetMode with false when switching to display and true when switching to edit
        /// or choice.
        /// </summary>
        public delegate void EditingChangedHandler(object sender, bool editing);
        private EditingChangedHandler EV_EditingUpdateEventHandler;
        public event EditingChangedHandler EditingChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                EV_EditingUpdateEventHandler = (EditingChangedHandler)System.Delegate.Combine(EV_EditingUpdateEventHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                EV_EditingUpdateEventHandler = (EditingChangedHandler)System.Delegate.Remove(EV_EditingUpdateEventHandler, value);
            }
        }
        #endregion

        #region NotifyProperties
        private PropertyChangedEventHandler EV_PropertyChanged;
        /// <summary>
        /// The bindings created for the three children subscribe to this event to learn when the
        /// visibility and text properties change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                EV_PropertyChanged = (PropertyChangedEventHandler)System.Delegate.Combine(EV_PropertyChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                EV_PropertyChanged = (PropertyChangedEventHandler)System.Delegate.Remove(EV_PropertyChanged, value);
            }
        }
        #endregion

        #region XAML_Controls
        protected Grid RootGrid;
        protected TextBlock DisplayText;
        protected TextBox EditBox;
        protected ComboBox ChoiceBox;
        #endregion

        /// <summary>
        /// Called from the text block click handler once all of its guards pass.
        /// </summary>
        protected abstract void Commit();

        #region Constructors
        /// <summary>
        /// Both constructors set the character limit and the editing flag before InitGenericLine,
        /// because the child creation methods read m_MaximumCharCount and FontSize.
        /// </summary>
        public EditableControlBase()
        {
            AllowEditing = true;

            m_MaximumCharCount = 10;

            InitGenericLine();               
        }
        /// <summary>
        /// fkeyidx is used only as the font size. For example, 16 gives a 16-unit text block font
        /// and editors 10 × 16 = 160 units wide.
        /// </summary>
        public EditableControlBase(double fkeyidx)
        {
            AllowEditing = true;

            m_MaximumCharCount = 10;

            FontSize = fkeyidx;
            InitGenericLine();
        }
        #endregion

        #region Content_Constructor
        /// <summary>
        /// Builds the grid first, since each child adds itself to RootGrid. It then assigns
        /// CurrentControl directly instead of calling SetMode, so the widget starts with an empty
        /// edit box showing and no EditingChanged is raised.
        /// </summary>
        private void InitGenericLine()
        {
            IsLocked = false;

            CreateMainGrid();
            CreateTextBlock();
            CreateTextBox();
            CreateComboBox();

            this.CurrentControl = EditMode.Edit;

            IsLocked = false;
        }

        #region Create_Grid
        private void CreateMainGrid()
        {
            RootGrid = new Grid();
        }
        #endregion

        #region Create_TextBlock
        /// <summary>
        /// The style's two data triggers bind to TextBlockVisible on this object, showing the block
        /// for true and hiding it for false. Hidden, unlike Collapsed, keeps the element's layout
        /// space, so the three overlapping children keep a stable cell size.
        /// </summary>
        private void CreateTextBlock()
        {
            Style textBlockStyle = new Style();

            System.Windows.Data.Binding gridLineNotifyTB = new System.Windows.Data.Binding();
            gridLineNotifyTB.Source = this;
            gridLineNotifyTB.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            gridLineNotifyTB.Path = new PropertyPath("TextBlockVisible");

            DataTrigger textBlockTriggerVisible = new DataTrigger();
            textBlockTriggerVisible.Binding = gridLineNotifyTB;
            textBlockTriggerVisible.Value = true;
            textBlockTriggerVisible.Setters.Add(new Setter(TextBlock.VisibilityProperty, Visibility.Visible));
            textBlockStyle.Triggers.Add(textBlockTriggerVisible);

            DataTrigger textBlockTriggerNotVisible = new DataTrigger();
            textBlockTriggerNotVisible.Binding = gridLineNotifyTB;
            textBlockTriggerNotVisible.Value = false;
            textBlockTriggerNotVisible.Setters.Add(new Setter(TextBlock.VisibilityProperty, Visibility.Hidden));
            textBlockStyle.Triggers.Add(textBlockTriggerNotVisible);

            DisplayText = new TextBlock();

            DisplayText.TextAlignment = TextAlignment.Right;
            DisplayText.FontSize = FontSize;
            DisplayText.Style = textBlockStyle;
            DisplayText.Margin = new Thickness();
            DisplayText.MouseLeftButtonUp += TheTextBlock_MouseLeftButtonUp;

            System.Windows.Data.Binding bindWidth = new System.Windows.Data.Binding();
            bindWidth.Source = DisplayText.Parent;
            bindWidth.Path = new PropertyPath("ActualWidth");
            DisplayText.SetBinding(TextBlock.WidthProperty, bindWidth);

            RootGrid.Children.Add(DisplayText);

            // The shown text comes through TextBlockText, so it refreshes only when TextBlockText
            // is announced. UpdateTextBlock does this on every switch to display mode.
            System.Windows.Data.Binding bindValue = new System.Windows.Data.Binding();
            bindValue.Source = this;
            bindValue.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            bindValue.Path = new PropertyPath("TextBlockText");
            
            DisplayText.SetBinding(TextBlock.TextProperty, bindValue);
        }
        #endregion

        #region Create_TextBox
        private void CreateTextBox()
        {
            // Uses the same trigger pattern as the text block, bound to TextBoxVisible.
            Style textBoxStyle = new Style();

            System.Windows.Data.Binding splitterNotify = new System.Windows.Data.Binding();
            splitterNotify.Source = this;
            splitterNotify.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            splitterNotify.Path = new PropertyPath("TextBoxVisible");

            DataTrigger textBoxTriggerVisible = new DataTrigger();
            textBoxTriggerVisible.Binding = splitterNotify;
            textBoxTriggerVisible.Value = true;
            textBoxTriggerVisible.Setters.Add(new Setter(TextBox.VisibilityProperty, Visibility.Visible));
            textBoxStyle.Triggers.Add(textBoxTriggerVisible);

            DataTrigger textBoxTriggerNotVisible = new DataTrigger();
            textBoxTriggerNotVisible.Binding = splitterNotify;
            textBoxTriggerNotVisible.Value = false;
            textBoxTriggerNotVisible.Setters.Add(new Setter(TextBox.VisibilityProperty, Visibility.Hidden));
            textBoxStyle.Triggers.Add(textBoxTriggerNotVisible);

            EditBox = new TextBox();
            // With the defaults this is 10 × 12 = 120 units, and MaxLength limits input to the
            // same 10 characters.
            EditBox.Width = m_MaximumCharCount * FontSize;
            EditBox.MaxLength = m_MaximumCharCount;
            EditBox.Style = textBoxStyle;
            // The key and focus handlers decide when an edit ends and whether a value is reported.
            EditBox.PreviewKeyDown += TextBox_PreviewKeyDown;
            EditBox.LostFocus += TextBox_LostFocus;

            RootGrid.Children.Add(EditBox);
        }
        #endregion

        #region Create_ComboBox
        private void CreateComboBox()
        {
            // Uses the same trigger pattern, bound to ComboBoxVisible. No items are added here;
            // SetMode selects whatever GetChoiceItem returns.
            Style comboBoxStyle = new Style();

            System.Windows.Data.Binding comboBoxNotify = new System.Windows.Data.Binding();
            comboBoxNotify.Source = this;
            comboBoxNotify.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            comboBoxNotify.Path = new PropertyPath("ComboBoxVisible");

            DataTrigger comboBoxTriggerVisible = new DataTrigger();
            comboBoxTriggerVisible.Binding = comboBoxNotify;
            comboBoxTriggerVisible.Value = true;
            comboBoxTriggerVisible.Setters.Add(new Setter(ComboBox.VisibilityProperty, Visibility.Visible));
            comboBoxStyle.Triggers.Add(comboBoxTriggerVisible);

            DataTrigger comboBoxTriggerNotVisible = new DataTrigger();
            comboBoxTriggerNotVisible.Binding = comboBoxNotify;
            comboBoxTriggerNotVisible.Value = false;
            comboBoxTriggerNotVisible.Setters.Add(new Setter(ComboBox.VisibilityProperty, Visibility.Hidden));
            comboBoxStyle.Triggers.Add(comboBoxTriggerNotVisible);

            ChoiceBox = new ComboBox();

            ChoiceBox.Width = m_MaximumCharCount * FontSize;
            ChoiceBox.Style = comboBoxStyle;
            ChoiceBox.PreviewKeyDown += TheComboBox_PreviewKeyDown;
            ChoiceBox.SelectionChanged += TheComboBox_SelectionChanged;
            ChoiceBox.LostFocus += TheComboBox_LostFocus;

            RootGrid.Children.Add(ChoiceBox);

        }
        #endregion
        #endregion

        #region Dynamic_Visibility_Setting

        /// <summary>
        /// Changes CurrentControl first so the visibility triggers flip, then prepares the newly
        /// shown child. Setting SelectedItem or moving focus here can raise SelectionChanged or
        /// LostFocus on the children, and IsLocked makes those handlers return. For example,
        /// entering Choice stops SelectionChanged from switching straight back to Display and
        /// raising ValueChanged.
        /// </summary>
        protected void SetMode(EditMode control)
        {
            IsLocked = true;

            CurrentControl = control;
            switch (control)
            {
                case EditMode.Display:
                    // Re-announces TextBlockText so the bound text block re-reads GetDisplayText.
                    UpdateTextBlock();
                    OnCurrentControlChanged(false);
                    break;
                case EditMode.Edit:
                    // The edit box is refilled from GetEditText on every entry, so text left over
                    // from an earlier cancelled edit is replaced.
                    EditBox.Text = GetEditText();
                    EditBox.Focus();
                    OnCurrentControlChanged(true);
                    break;
                case EditMode.Choice:
                    // The base GetChoiceItem returns null, which clears the selection.
                    ChoiceBox.SelectedItem = GetChoiceItem();
                    ChoiceBox.IsDropDownOpen = true;
                    OnCurrentControlChanged(true);
                    break;
            }

            IsLocked = false;
        }
        
        /// <summary>
        /// Listeners always receive the value from GetChoiceText, whether the edit came from the
        /// text box or the combo box. Nothing is sent when there are no subscribers.
        /// </summary>
        protected void RaiseValueChanged()
        {
            if (EV_TextUpdateEventHandler != null)
            {
                EV_TextUpdateEventHandler(this, GetChoiceText());
            }
        }

        private void OnCurrentControlChanged(bool editing)
        {
            if (EV_EditingUpdateEventHandler != null)
            {
                EV_EditingUpdateEventHandler(this, editing);
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var propertyChanged = EV_PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // Virtuals

        public virtual void UpdateTextBlock()
        {
            RaisePropertyChanged("TextBlockText");
        }

        public virtual ComboBoxItem GetChoiceItem()
        {
            return null;
        }

        public virtual String GetDisplayText()
        {
            return String.Empty;
        }

        /// <summary>
        /// Read-only property the text block binds to; each read recomputes the value from
        /// GetDisplayText.
        /// </summary>
        public string TextBlockText
        {
            get
            {
                return GetDisplayText();
            }
        }

        public virtual String GetEditText()
        {
            return String.Empty;
        }

        public virtual String GetChoiceText()
        {
            return String.Empty;
        }

        #endregion

        #region User_Input_Events

        #region Global
        private void TheTextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The click is marked handled before the guards, so it stops here even when it is
            // ignored.
            e.Handled = true;

            // The click is ignored while locked, when editing is disallowed, when the text block
            // is disabled, or when it shows no text.
            if (IsLocked != false || AllowEditing == false || DisplayText.IsEnabled == false || String.IsNullOrEmpty(DisplayText.Text))
            {
                return;
            }

            Commit();
        }
        #endregion

        #region Textbox
        /// <summary>
        /// While locked every key is swallowed. Escape returns to display without raising
        /// ValueChanged. Enter returns to display and then raises it, so listeners run after the
        /// text block has been refreshed. Other keys reach the text box unchanged.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (IsLocked != false)
            {
                e.Handled = true;
                return;
            }

            switch (e.Key)
            {
                case Key.Escape:
                    SetMode(EditMode.Display);
                    e.Handled = true;
                    break;

                case Key.Enter:
                    SetMode(EditMode.Display);
                    RaiseValueChanged();
                    e.Handled = true;
                    break;
            }            
        }

        /// <summary>
        /// Leaving the edit box switches back to display without raising ValueChanged. When the
        /// display text is empty or disabled, the edit box stays shown, so a widget with no display
        /// value does not leave edit mode by losing focus.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IsLocked != false || DisplayText.IsEnabled == false || String.IsNullOrEmpty(DisplayText.Text))
            {
                e.Handled = true;
                return;
            }

            SetMode(EditMode.Display);
        }
        #endregion

        #region Combobox
        /// <summary>
        /// A user selection ends choice mode and reports the new value. The selection SetMode makes
        /// itself is filtered out by IsLocked.
        /// </summary>
        private void TheComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsLocked != false)
            {
                e.Handled = true;
                return;
            }

            SetMode(EditMode.Display);
            RaiseValueChanged();
        }

        /// <summary>
        /// Has no IsLocked check. On Enter, ValueChanged is raised before the switch to display,
        /// the reverse of the edit box order. Keys are not marked handled, so the combo box still
        /// processes them.
        /// </summary>
        private void TheComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    RaiseValueChanged();
                    SetMode(EditMode.Display);
                    break;
                case Key.Escape:
                    SetMode(EditMode.Display);
                    break;
            }
        }
        /// <summary>
        /// Losing focus also accepts the choice: display is restored and ValueChanged is raised.
        /// The edit box, by contrast, reports no value when it loses focus.
        /// </summary>
        private void TheComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IsLocked != false)
            {
                e.Handled = true;
                return;
            }

            SetMode(EditMode.Display);
            RaiseValueChanged();
        }
        #endregion

        #endregion

        #region Public_Events_Properties
        /// <summary>
        /// Setting this only swaps which child is visible, by announcing all three visibility
        /// properties. Unlike SetMode, it does not fill or focus the editors, raise EditingChanged
        /// or take IsLocked.
        /// </summary>
        public EditMode CurrentControl
        {
            get
            {
                return m_CurrentControl;
            }
            set
            {
                m_CurrentControl = value;
                RaisePropertyChanged("TextBlockVisible");
                RaisePropertyChanged("TextBoxVisible");
                RaisePropertyChanged("ComboBoxVisible");
            }
        }

        /// <summary>
        /// The caller places this grid in its own visual tree to show the widget.
        /// </summary>
        public Grid Grid
        {
            get
            {
                return RootGrid;
            }
        }

        /// <summary>
        /// For each of the three EditMode members, exactly one of these three properties is true.
        /// </summary>
        public bool TextBlockVisible
        {
            get
            {
                return (m_CurrentControl == EditMode.Display) ? true : false;
            }
        }

        public bool TextBoxVisible
        {
            get
            {
                return (m_CurrentControl == EditMode.Edit) ? true : false;
            }
        }

        public bool ComboBoxVisible
        {
            get
            {
                return (m_CurrentControl == EditMode.Choice) ? true : false;
            }
        }

        /// <summary>
        /// Write-only; the value is read back only by the text block click guard.
        /// </summary>
        public bool EditingAllowed
        {
            set
            {
                AllowEditing = value;
            }
        }
        #endregion

        #region PublicEnums
        /// <summary>
        /// Each member selects one visible child: Display the text block, Edit the text box, Choice
        /// the combo box.
        /// </summary>
        public enum EditMode
        {
            Display,
            Edit,
            Choice
        };

        #endregion
    }
}
