/*
 * Shows a window that lists the Logger entries and lets the user hide errors, warnings or info
 * messages, sort by index, copy rows to the clipboard, save the log to a text file and clear it.
 * The constructor reads localized strings and applies brand images, or falls back to files in the
 * application's Images folder. It drops the Drive column for SUT and DCE parents, then copies
 * Logger.Entries into an ObservableCollection that the list shows. Filtering works in two steps:
 * ShowHideItems writes each entry's Visible flag, and VisibleFilter reads it back through the
 * default collection view. The three show flags are static, so every window of this type shares
 * them and a new window opens with the last choices; whether Save and Clear are enabled depends on
 * the Logger counters, not on the list contents.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Win32;
using App;
using RendaNia.Branding;

using RendaNia.UIComponents;

namespace RendaNia.EventReporting
{
    /// <summary>
    /// Interaction logic for EventReportingView.xaml
    /// </summary>
    public partial class EventReportingView : System.Windows.Window
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="brandDocument">Brand XML document used in Event Reporting</param>
        /// <param name="languageSource">Event Reporting window language source</param>
        /// <param name="parent">Event Reporting parent</param>
        /// <param name="mainTitle">Event Reporting window title</param>
        public EventReportingView(BrandDocument brandDocument, XmlDataProvider languageSource, EventReportingParent parent, string mainTitle)
        {
            // Any failure during setup is caught below and shown in a message box, including an
            // unknown parent or a missing language text, so the window still exists but may be
            // only partly initialized.
            try
            {
                InitializeComponent();

                // Language bindings
                if (languageSource != null)
                {
                    m_languageSource = languageSource;
                    // This runs before the context menu is built because the menu's Copy header
                    // reads m_copy; without a language source the English field defaults stay in
                    // use.
                    SetLanguageBindings();
                }

                // Images
                Style imageStyle = (Style)this.FindResource("imgToolBarStyle");

                // The brand document is only read in this constructor; an instance that is neither
                // an SUT nor a DCE brand document sets no window style and no images.
                m_brandDocument = brandDocument;

                if (m_brandDocument != null)
                {
                    // SUT and DCE documents each have their own Windows and Images enums, so each
                    // needs its own branch even though both follow the same steps.
                    if (m_brandDocument is SUTBrandDocument)
                    {
                        (m_brandDocument as SUTBrandDocument).SetWindowStyle(SUTBrandDocument.Windows.EVENT, this);
                        imageError.Source = (m_brandDocument as SUTBrandDocument).GetImage(SUTBrandDocument.Images.IMAGE_ERROR_ICON);
                        imageError.Style = imageStyle;
                        imageWarning.Source = (m_brandDocument as SUTBrandDocument).GetImage(SUTBrandDocument.Images.IMAGE_WARNING_ICON);
                        imageWarning.Style = imageStyle;
                        imageInfo.Source = (m_brandDocument as SUTBrandDocument).GetImage(SUTBrandDocument.Images.IMAGE_MESSAGE_ICON);
                        imageInfo.Style = imageStyle;
                        imageClear.Source = (m_brandDocument as SUTBrandDocument).GetImage(SUTBrandDocument.Images.IMAGE_CLEAR_ICON);
                        imageClear.Style = imageStyle;
                        imageSave.Source = (m_brandDocument as SUTBrandDocument).GetImage(SUTBrandDocument.Images.IMAGE_SAVE_FILE_ICON);
                        imageSave.Style = imageStyle;
                    }

                    else if (m_brandDocument is DCEBrandDocument)
                    {
                        (m_brandDocument as DCEBrandDocument).SetWindowStyle(DCEBrandDocument.Windows.EVENT, this);
                        imageError.Source = (m_brandDocument as DCEBrandDocument).GetImage(DCEBrandDocument.Images.IMAGE_ERROR_ICON);
                        imageError.Style = imageStyle;
                        imageWarning.Source = (m_brandDocument as DCEBrandDocument).GetImage(DCEBrandDocument.Images.IMAGE_WARNING_ICON);
                        imageWarning.Style = imageStyle;
                        imageInfo.Source = (m_brandDocument as DCEBrandDocument).GetImage(DCEBrandDocument.Images.IMAGE_MESSAGE_ICON);
                        imageInfo.Style = imageStyle;
                        imageClear.Source = (m_brandDocument as DCEBrandDocument).GetImage(DCEBrandDocument.Images.IMAGE_CLEAR_ICON);
                        imageClear.Style = imageStyle;
                        imageSave.Source = (m_brandDocument as DCEBrandDocument).GetImage(DCEBrandDocument.Images.FUNCTION_SAVE_FILE_ICON);
                        imageSave.Style = imageStyle;
                    }
                }
                else
                {
                    // Without a brand document, the window icon and toolbar images are loaded from
                    // an Images folder under the application's base directory, for example
                    // BaseDirectory combined with "Images\\msg_error.png".
                    string resourcePath = AppDomain.CurrentDomain.BaseDirectory;
                    base.Icon = (ImageSource)WPFTools.LoadIconFromFile(System.IO.Path.Combine(resourcePath, "Images\\logo.ico"));
                    imageError.Source = (ImageSource)WPFTools.LoadBitmapImageFromFile(System.IO.Path.Combine(resourcePath, "Images\\msg_error.png"));
                    imageError.Style = imageStyle;
                    imageWarning.Source = (ImageSource)WPFTools.LoadBitmapImageFromFile(System.IO.Path.Combine(resourcePath, "Images\\msg_warning.png"));
                    imageWarning.Style = imageStyle;
                    imageInfo.Source = (ImageSource)WPFTools.LoadBitmapImageFromFile(System.IO.Path.Combine(resourcePath, "Images\\msg_info.png"));
                    imageInfo.Style = imageStyle;
                    imageClear.Source = (ImageSource)WPFTools.LoadBitmapImageFromFile(System.IO.Path.Combine(resourcePath, "Images\\clear.png"));
                    imageClear.Style = imageStyle;
                    imageSave.Source = (ImageSource)WPFTools.LoadBitmapImageFromFile(System.IO.Path.Combine(resourcePath, "Images\\save.png"));
                    imageSave.Style = imageStyle;
                }

                m_mainTitle = mainTitle;
                m_parent = parent;

                // The parent decides the columns: SUT and DCE lose the Drive column and CALRILIO
                // keeps it; CopySelectedToClipboard uses the same rule when deciding whether to
                // write a drive name.
                switch (m_parent)
                {
                    case EventReportingParent.SUT:
                    case EventReportingParent.DCE:
                        this.RemoveDriveColumn();
                        break;

                    case EventReportingParent.CALRILIO:
                        break;

                    default:
                        // Any value outside the three declared members, such as one cast from an
                        // integer, lands here, and the catch at the end of the constructor reports
                        // it.
                        throw new Exception("Unidentified EventReporting parent detected.");
                }

                // The copy is taken under the lock on Logger.Entries; the new ObservableCollection
                // is a snapshot, so entries logged after the window opens do not appear in this
                // list.
                lock (Logger.Entries)
                {
                    listviewEvents.ItemsSource = new ObservableCollection<LogEntry>(Logger.Entries);
                }

                this.InitializeListViewContextMenu();

                // Order matters here: CheckControls fills the count labels, CheckSelections sets
                // the toggles from the static flags, and ShowHideItems needs ItemsSource already
                // set so it can filter its default view.
                this.CheckControls();
                this.CheckSelections();
                this.ShowHideItems();
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show("Failed to initialize Event Viewer. " + ex.Message);
            }
        }

        #endregion // Constructor

        #region Filter for view

        /// <summary>
        /// Filter for view
        /// </summary>
        /// <param name="item">Item to be validated</param>
        /// <returns>True if visible</returns>
        public bool VisibleFilter(object item)
        {
            // This is the Filter predicate of the list's default collection view; it only reads
            // the Visible flag that ShowHideItems wrote, so a changed flag takes effect only when
            // the filter is assigned again.
            return ((LogEntry)item).Visible;
        }

        #endregion // Filter for view

        #region Constructor with style change option

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="windowStyle">Style of the window form</param>
        /// <param name="brandDocument">Brand XML document used in Event Reporting</param>
        /// <param name="languageSource">Event Reporting window language source</param>
        /// <param name="parent">Event Reporting parent</param>
        /// <param name="mainTitle">Event Reporting window title</param>
        public EventReportingView(Style windowStyle, BrandDocument brandDocument, XmlDataProvider languageSource, EventReportingParent parent, string mainTitle)
            : this(brandDocument, languageSource, parent, mainTitle)
        {
            // Runs after the chained constructor has finished all its setup, so this style
            // replaces any Style that was set during that initialization.
            this.Style = windowStyle;
        }

        #endregion // Constructor with style change option
        
        #region Event handlers

        #region GridViewColumnHeaderClickedHandler

        /// <summary>
        /// Sorts the column
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Arguments</param>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            // Header clicks from every column bubble up to this handler; a click whose source is
            // not a header, or a header with no column, is ignored.
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;

            if (headerClicked == null || headerClicked.Column == null)
            {
                return;
            }

            // Only the column whose header text equals "Index" sorts; clicks on other headers do
            // nothing.
            if (!((string)headerClicked.Column.Header).Equals("Index"))
            {
                return;
            }

            // SortListView flips the direction before sorting, so the arrow chosen below shows the
            // new direction: starting from the default Ascending, the first click sorts descending
            // and shows the down arrow, and the second sorts ascending and shows the up arrow.
            this.SortListView();

            switch (m_sortDirection)
            {
                case System.ComponentModel.ListSortDirection.Ascending:

                    headerClicked.Column.HeaderTemplate =
                        this.Resources["HeaderTemplateArrowUp"] as DataTemplate;
                    break;

                case System.ComponentModel.ListSortDirection.Descending:

                    headerClicked.Column.HeaderTemplate =
                        this.Resources["HeaderTemplateArrowDown"] as DataTemplate;
                    break;
            }
        }

        #endregion // GridViewColumnHeaderClickedHandler

        #region Commanding events

        #region tbSaveExecute

        /// <summary>
        /// Save handler (save button)
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Arguments</param>
        private void tbSaveExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Save all
            bool saveAll = true;

            // The prompt appears only when at least one category is hidden; with all three shown,
            // the whole log is saved without asking.
            if (!m_showErrors || !m_showWarnings || !m_showMessages)
            {
                // Create chosen item string
                string chosenItems = String.Empty;

                // Builds a comma-joined list of the shown category names; with errors and messages
                // shown and warnings hidden, the result is m_errors + ", " + m_messages, which
                // gives "Errors, Messages" with the default texts.
                if (m_showErrors && chosenItems.Equals(String.Empty)) { chosenItems += m_errors; }
                if (m_showWarnings) { if (chosenItems.Equals(String.Empty)) { chosenItems += m_warnings; } else { chosenItems += ", " + m_warnings; } }
                if (m_showMessages) { if (chosenItems.Equals(String.Empty)) { chosenItems += m_messages; } else { chosenItems += ", " + m_messages; } }

                // Create a message
                string message = m_selected + " " + chosenItems + "\n" + m_question;

                // Yes saves only the shown categories, No saves everything, and Cancel returns
                // before the file dialog opens.
                MessageBoxResult messageBoxResult = CustomMessageBox.Show
                    (this, message, m_saveSelected, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);

                // Return if Cancel
                if (messageBoxResult == MessageBoxResult.Cancel) { return; }

                if (messageBoxResult == MessageBoxResult.Yes) { saveAll = false; }
            }

            // The dialog offers only .txt files; with the default texts the filter string becomes
            // "TXT files (.txt)|*.txt".
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".txt";
            dlg.Filter = "TXT " + m_files + " (.txt)|*.txt";

            // ShowDialog returns a nullable bool; only an explicit true continues, so both false
            // and null skip the save.
            Nullable<bool> result = dlg.ShowDialog();

            // Save document
            if (result == true)
            {
                // Save file name
                string filename = dlg.FileName;

                if (saveAll)
                {
                    // Passes true for all three category flags together with the window title,
                    // whatever the toggles show.
                    Logger.Write(true, true, true, filename, m_mainTitle);
                }
                else
                {
                    // Passes the current toggle flags, so categories hidden in the list are left
                    // out of the file.
                    Logger.Write(m_showErrors, m_showWarnings, m_showMessages, filename, m_mainTitle);
                }
            }
        }

        /// <summary>
        /// Checks whether save button is activated or not
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Arguments</param>
        private void tbSaveCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // No items to save
            if (!IsThereAnyItems())
            {
                // Save is enabled only when a shown category has a nonzero Logger count; for
                // example, with only errors shown, an ErrorCount of 0 and a WarningCount of 5 keep
                // the button disabled.
                e.CanExecute = false;
                return;
            }

            // No choices
            if (!m_showErrors && !m_showWarnings && !m_showMessages)
            {
                e.CanExecute = false;
                return;
            }

            // Check errors

            if (m_showErrors && IsThereItemsToSave("errors"))
            {
                // The names passed to IsThereItemsToSave must match its cases, or it throws.
                e.CanExecute = true;
                return;
            }

            // Check warnings

            if (m_showWarnings && IsThereItemsToSave("warnings"))
            {
                e.CanExecute = true;
                return;
            }

            // Check messages

            if (m_showMessages && IsThereItemsToSave("messages"))
            {
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
        }

        #endregion // tbSaveExecute

        #region tbClearExecute

        /// <summary>
        /// Clear handler (clear button)
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Arguments</param>
        private void tbClearExecute(object sender, ExecutedRoutedEventArgs e)
        {
            MessageBoxResult result = new MessageBoxResult();

            // Ask confirmation
            ConfirmActionMessageBox confirmation = new ConfirmActionMessageBox(this, m_clearAllEvents, m_clearAllEvents + "?");
            // Only OK goes on to clear; any other answer leaves the list and the counters as they
            // were.
            result = confirmation.Show();

            // Case OK
            if (result == MessageBoxResult.OK)
            {
                lock (Logger.Entries)
                {
                    // The counter reset and the list clear run under the same lock the constructor
                    // held while copying Logger.Entries; Clear acts on the window's own
                    // ObservableCollection, which is a separate collection from Logger.Entries.
                    Logger.ResetCounters();
                    ((ObservableCollection<LogEntry>)listviewEvents.ItemsSource).Clear();
                    // Refreshes the count labels and the Save button from the counters after the
                    // reset.
                    this.CheckControls();
                }
            }
        }

        /// <summary>
        /// Checks whether clear button is activated or not
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Arguments</param>
        private void tbClearCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Clear is enabled whenever any of the three Logger counters is above zero, whichever
            // categories are currently shown.
            bool isEnabled = this.IsThereAnyItems();

            e.CanExecute = isEnabled;
        }

        #endregion // tbClearExecute

        #endregion // Commanding events

        #region OK Button Click

        /// <summary>
        /// OK button pressed
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Arguments</param>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window that was opened with ShowDialog and passes true
            // back to the caller.
            DialogResult = true;
        }
        #endregion // OK BUtton Click

        #region Errors Button Click

        /// <summary>
        /// Show/hide error messages
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Arguments</param>
        private void toggleButtonErrors_Click(object sender, RoutedEventArgs e)
        {
            // Stores the toggle state in the shared static flag, so later windows open with it,
            // then filters the list again.
            m_showErrors = (bool)toggleButtonErrors.IsChecked;
            this.ShowHideItems();
        }

        #endregion // Errors Button Click

        #region Warnings Button Click

        /// <summary>
        /// Show/hide warning messages
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Arguments</param>
        private void toggleButtonWarnings_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the errors toggle, for the warnings flag.
            m_showWarnings = (bool)toggleButtonWarnings.IsChecked;
            this.ShowHideItems();
        }

        #endregion // Warnings Button Click

        #region Messages Button Click

        /// <summary>
        /// Show/hide information messages
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Arguments</param>
        private void toggleButtonMessages_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the errors toggle, for the messages flag.
            m_showMessages = (bool)toggleButtonMessages.IsChecked;
            this.ShowHideItems();
        }

        #endregion // Messages Button Click

        #region CopyCommand

        /// <summary>
        /// Copies selected item to clipboard
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Arguments</param>
        private void ctxCopyExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Reached through the context menu's Copy item, which InitializeListViewContextMenu
            // wires up.
            this.CopySelectedToClipboard();
        }

        /// <summary>
        /// Determines whether copy is executable or not
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Arguments</param>
        private void ctxCopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool enabled = false;

            // Copy is offered only when at least one row is selected, so CopySelectedToClipboard
            // never has an empty selection to copy.
            if (listviewEvents.SelectedItems.Count > 0)
            {
                enabled = true;
            }

            e.CanExecute = enabled;
        }

        #endregion // CopyCommand

        #endregion // Event handlers

        #region Private methods

        #region SetBindings

        /// <summary>
        /// Sets language bindings
        /// </summary>
        private void SetLanguageBindings()
        {
            try
            {
                // Each text is looked up by its ID under the Language root; if a node is missing,
                // SelectSingleNode returns null and InnerText throws, which is wrapped below and
                // ends the constructor's setup through its catch.
                m_error = (string)m_languageSource.Document.SelectSingleNode
                    ("Language/Text[@ID='lang_text_reporting_0003']").InnerText;
                m_errors = (string)m_languageSource.Document.SelectSingleNode
                    ("Language/Text[@ID='lang_text_reporting_0004']").InnerText;
                m_warning = (string)m_languageSource.Document.SelectSingleNode
                    ("Language/Text[@ID='lang_text_reporting_0006']").InnerText;
                m_warnings = (string)m_languageSource.Document.SelectSingleNode
                    ("Language/Text[@ID='lang_text_reporting_0007']").InnerText;
                m_message = (string)m_languageSource.Document.SelectSingleNode
                    ("Language/Text[@ID='lang_text_reporting_0009']").InnerText;
                m_messages = (string)m_languageSource.Document.SelectSingleNode
                    ("Language/Text[@ID='lang_text_reporting_0010']").InnerText;
                m_clearAllEvents = (string)m_languageSource.Document.SelectSingleNode
                    ("Language/Text[@ID='lang_text_reporting_0012']").InnerText;
                m_selected = (string)m_languageSource.Document.SelectSingleNode
                    ("Language/Text[@ID='lang_text_reporting_0013']").InnerText;
                m_question = (string)m_languageSource.Document.SelectSingleNode
                    ("Language/Text[@ID='lang_text_reporting_0014']").InnerText;
                m_saveSelected = (string)m_languageSource.Document.SelectSingleNode
                    ("Language/Text[@ID='lang_text_reporting_0015']").InnerText;
                m_files = (string)m_languageSource.Document.SelectSingleNode
                    ("Language/Text[@ID='lang_text_reporting_0016']").InnerText;
                m_copy = (string)m_languageSource.Document.SelectSingleNode
                    ("Language/Text[@ID='lang_text_reporting_0017']").InnerText;

                // The title and tooltips use live bindings, so they follow changes to the
                // provider's data, whereas the strings above are copied into fields only once.
                System.Windows.Data.Binding binding = null;

                binding = new System.Windows.Data.Binding();
                binding.Source = m_languageSource;
                binding.XPath = "Text[@ID='lang_text_reporting_0001']";
                this.SetBinding(System.Windows.Window.TitleProperty, binding);

                binding = new System.Windows.Data.Binding();
                binding.Source = m_languageSource;
                binding.XPath = "Text[@ID='lang_text_reporting_0002']";
                toggleButtonErrors.SetBinding(ToolTipProperty, binding);

                binding = new System.Windows.Data.Binding();
                binding.Source = m_languageSource;
                binding.XPath = "Text[@ID='lang_text_reporting_0005']";
                toggleButtonWarnings.SetBinding(ToolTipProperty, binding);

                binding = new System.Windows.Data.Binding();
                binding.Source = m_languageSource;
                binding.XPath = "Text[@ID='lang_text_reporting_0008']";
                toggleButtonMessages.SetBinding(ToolTipProperty, binding);

                binding = new System.Windows.Data.Binding();
                binding.Source = m_languageSource;
                binding.XPath = "Text[@ID='lang_text_reporting_0011']";
                buttonSave.SetBinding(ToolTipProperty, binding);

                binding = new System.Windows.Data.Binding();
                binding.Source = m_languageSource;
                // The clear tooltip uses the same text ID as m_clearAllEvents.
                binding.XPath = "Text[@ID='lang_text_reporting_0012']";
                buttonClear.SetBinding(ToolTipProperty, binding);
            }
            catch (Exception ex)
            {
                // Rethrown with added context; the constructor's catch shows the resulting message
                // in a message box.
                throw new Exception("Failed to set language bindings. " + ex.Message);
            }
        }

        #endregion // Set Bindings

        #region RemoveDriveColumn

        /// <summary>
        /// Remove drive column
        /// </summary>
        private void RemoveDriveColumn()
        {
            try
            {
                // Removes the first column whose header equals "Drive" and returns at once,
                // because continuing the foreach after changing Columns would make the enumerator
                // throw.
                foreach (GridViewColumn column in ((GridView)listviewEvents.View).Columns)
                {
                    if (column.Header.Equals("Drive"))
                    {
                        ((GridView)listviewEvents.View).Columns.Remove(column);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to remove Drive-column from the ListView component. Reason: " + ex.Message);
            }
        }

        #endregion // RemoveDriveColumn

        #region ControlChecks

        /// <summary>
        /// Checks controls
        /// </summary>
        private void CheckControls()
        {
            // The Save button's enabled state follows the raw entry count here, while the Save
            // command's CanExecute also takes the toggles into account.
            if (Logger.Entries.Count > 0) { buttonSave.IsEnabled = true; }
            else { buttonSave.IsEnabled = false; }

            // Each label uses the singular text only for a count of exactly one: an ErrorCount of
            // 1 gives "1 Error", 3 gives "3 Errors" and 0 gives "0 Errors".
            if (Logger.ErrorCount > 0)
            {
                string errors = String.Empty;
                if (Logger.ErrorCount == 1) { errors = " " + m_error; }
                else { errors = " " + m_errors; }
                textblockError.Text = Logger.ErrorCount.ToString() + errors;
            }
            else
            {
                textblockError.Text = "0 " + m_errors;
            }

            if (Logger.WarningCount > 0)
            {
                string warnings = String.Empty;
                if (Logger.WarningCount == 1) { warnings = " " + m_warning; }
                else { warnings = " " + m_warnings; }
                textblockWarning.Text = Logger.WarningCount.ToString() + warnings;
            }
            else
            {
                textblockWarning.Text = "0 " + m_warnings;
            }

            if (Logger.MessageCount > 0)
            {
                string messages = String.Empty;
                if (Logger.MessageCount == 1) { messages = " " + m_message; }
                else { messages = " " + m_messages; }
                textblockMessage.Text = Logger.MessageCount.ToString() + messages;
            }
            else
            {
                textblockMessage.Text = "0 " + m_messages;
            }
        }

        #endregion // ControlChecks

        #region CheckSelections

        /// <summary>
        /// Checks selections.
        /// </summary>
        private void CheckSelections()
        {
            // Copies the shared static flags into the toggles, so a newly opened window shows the
            // choices made in an earlier one.
            toggleButtonErrors.IsChecked = m_showErrors;
            toggleButtonWarnings.IsChecked = m_showWarnings;
            toggleButtonMessages.IsChecked = m_showMessages;
        }

        #endregion // CheckSelections

        #region ShowHideItems

        /// <summary>
        /// Shows items depending on checks
        /// </summary>
        private void ShowHideItems()
        {
            // With ItemsSource set, ListView.Items shows this same default view, so the view's
            // Filter controls what the list displays.
            ICollectionView collectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(listviewEvents.ItemsSource);

            // The filter is removed first so that Items lists every entry, including those hidden
            // earlier; with the filter still set, hidden entries would never be visited and could
            // not be shown again.
            collectionView.Filter = null;

            foreach (LogEntry item in listviewEvents.Items)
            {
                switch (item.Type)
                {
                    case LogEntry.EventType.Error:

                        item.Visible = m_showErrors;
                        break;

                    case LogEntry.EventType.Warning:

                        item.Visible = m_showWarnings;
                        break;

                    case LogEntry.EventType.Message:

                        item.Visible = m_showMessages;
                        break;

                    // An entry of any other type keeps its current Visible value.
                    default: continue;
                }
            }

            // Assigning the filter again makes the view run VisibleFilter on every entry with the
            // new flags.
            collectionView.Filter = this.VisibleFilter;
        }

        #endregion // ShowHideItems

        #region SortListView

        /// <summary>
        /// Sorts items in the list
        /// </summary>
        private void SortListView()
        {
            try
            {
                // The wait cursor covers the sort and is set back to the arrow after Refresh.
                this.Cursor = System.Windows.Input.Cursors.Wait;

                // m_sortDirection starts as Ascending, the enum default, and each call flips it,
                // so the first call sorts descending.
                switch (m_sortDirection)
                {
                    case ListSortDirection.Ascending:

                        m_sortDirection = ListSortDirection.Descending;
                        break;

                    case ListSortDirection.Descending:

                        m_sortDirection = ListSortDirection.Ascending;
                        break;
                }

                ICollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView(listviewEvents.ItemsSource);

                // Sort the collection
                view.SortDescriptions.Clear();
                // Sorts by the LogEntry Index property; clearing the descriptions first keeps a
                // single sort key instead of adding one per click.
                SortDescription s = new SortDescription("Index", m_sortDirection);
                view.SortDescriptions.Add(s);

                view.Refresh();

                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
            catch (Exception ex)
            {
                // A failure is logged as an Error entry through the Logger instead of reaching the
                // header click handler.
                Logger.Dispatch(new LogEntry(
                    TraceBuffer.FindValue("ERV1")
                    + TraceBuffer.Localize(ex.Message),
                    LogEntry.EventType.Error));
            }
        }

        #endregion // SortListView

        #region ItemCounts

        #region IsThereItemsToSave

        /// <summary>
        /// Is there items to save
        /// </summary>
        /// <param name="itemName">Item name (Errors/Warnings/Messages)</param>
        /// <returns>True if items found</returns>
        private bool IsThereItemsToSave(string itemName)
        {
            // Names are compared in lower case, so "Errors" and "errors" both match; any other
            // name throws.
            switch (itemName.ToLower())
            {
                case "errors":

                    if (Logger.ErrorCount > 0) { return true; }
                    break;

                case "warnings":

                    if (Logger.WarningCount > 0) { return true; }
                    break;

                case "messages":

                    if (Logger.MessageCount > 0) { return true; }
                    break;

                default:

                    throw new Exception("Unidentified item name detected in IsThereItemsToSave-method.");
            }

            // Reached when the named category's counter is not above zero.
            return false;
        }

        #endregion // IsThereItemsToSave

        #region IsThereAnyItems

        /// <summary>
        /// Is there any items
        /// </summary>
        /// <returns>True if any item found</returns>
        private bool IsThereAnyItems()
        {
            try
            {
                // Checks errors, then warnings, then messages, and returns at the first nonzero
                // counter; when all three are zero it returns false.
                if (this.IsThereItemsToSave("errors"))
                {
                    return true;
                }

                else if (this.IsThereItemsToSave("warnings"))
                {
                    return true;
                }

                else if (this.IsThereItemsToSave("messages"))
                {
                    return true;
                }
                else return false;
            }
            catch (Exception ex)
            {
                // Rethrown with context; the exception would come from an unknown name in
                // IsThereItemsToSave.
                throw new Exception("Failed to check items existence. " + ex.Message);
            }
        }

        #endregion // IsThereAnyItems

        #endregion // ItemCounts

        #region Copy

        /// <summary>
        /// Creates a context menu for the list view
        /// </summary>
        private void InitializeListViewContextMenu()
        {
            // First initialize the context menu:
            listviewEvents.ContextMenu = new ContextMenu();

            // Then attach commands to the menu:

            // Define copy command for the menu item
            RoutedCommand cmdCopyItem = new RoutedCommand("Copy", typeof(EventReportingView));

            // Wire up copy command to work against the list
            CommandBinding cmdBindingItemCopy = new CommandBinding
                (cmdCopyItem, ctxCopyExecute, ctxCopyCanExecute);

            // Add command to the window
            this.CommandBindings.Add(cmdBindingItemCopy);

            // Then add menu items:

            MenuItem itemCopy = new MenuItem();
            // The header takes the value of m_copy at this moment, so it shows the localized text
            // only because the constructor sets the language bindings before calling this method;
            // the command is a new RoutedCommand bound on the window, separate from tbSaveCmd and
            // tbClearCmd.
            itemCopy.Header = m_copy;
            itemCopy.Command = cmdCopyItem;
            listviewEvents.ContextMenu.Items.Add(itemCopy);
        }

        /// <summary>
        /// Copies selected item to the clipboard
        /// </summary>
        private void CopySelectedToClipboard()
        {
            // Builds one line per selected entry, with fields joined by the current culture's list
            // separator: type label, Index, Timestamp, the drive name for CALRILIO only, and then
            // the message. With a "," separator, an error with index 3 gives
            // "Error,3,<timestamp>,<message>" for SUT and "Error,3,<timestamp>,<drive>,<message>"
            // for CALRILIO.
            StringBuilder sb = new StringBuilder();
            string separator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;

            foreach (LogEntry item in listviewEvents.SelectedItems)
            {
                // An entry of any other type gets no label, so its line starts with the index.
                switch (item.Type)
                {
                    case LogEntry.EventType.Error:

                        sb.Append(m_error + separator);
                        break;

                    case LogEntry.EventType.Warning:

                        sb.Append(m_warning + separator);
                        break;

                    case LogEntry.EventType.Message:

                        sb.Append(m_message + separator);
                        break;
                }

                sb.Append(item.Index + separator);
                sb.Append(item.Timestamp + separator);

                if (m_parent == EventReportingParent.CALRILIO)
                {
                    sb.Append(item.DriveName + separator);
                }

                sb.Append(item.Message);
                sb.Append(Environment.NewLine);
            }

            // Replaces the clipboard contents with the built text.
            Clipboard.SetText(sb.ToString());
        }

        #endregion // Copy

        #endregion // Private methods

        #region Private fields

        /// <summary>
        /// These flags are static, so all windows of this type in the process share them; they
        /// start as true and keep the last toggle state after a window closes.
        /// </summary>
        private static bool m_showErrors = true;
        private static bool m_showWarnings = true;
        private static bool m_showMessages = true;

        /// <summary>
        /// The constructor replaces this with its mainTitle argument, and tbSaveExecute passes it
        /// to Logger.Write.
        /// </summary>
        private string m_mainTitle = "Event reporting";
        /// <summary>
        /// English texts used when no language source is given; SetLanguageBindings overwrites
        /// every field from here to m_copy.
        /// </summary>
        private string m_error = "Error";
        private string m_errors = "Errors";
        private string m_warning = "Warning";
        private string m_warnings = "Warnings";
        private string m_message = "Message";
        private string m_messages = "Messages";
        private string m_clearAllEvents = "Clear all events?";
        private string m_selected = "Selected:";
        private string m_question = "Save only selected? Click Yes to save selected or No to save all.";
        private string m_saveSelected = "Save selected?";
        private string m_files = "files";
        private string m_copy = "Copy";

        /// <summary>
        /// Set once by the constructor; it decides whether the Drive column stays and whether
        /// copied lines include the drive name.
        /// </summary>
        private EventReportingParent m_parent;
        /// <summary>
        /// Starts as Ascending, the enum default, until the first header click flips it.
        /// </summary>
        private ListSortDirection m_sortDirection;

        #endregion // Private fields

        #region Commanding

        /// <summary>
        /// Save command
        /// </summary>
        public static RoutedCommand tbSaveCmd = new RoutedCommand("Save", typeof(EventReportingView));

        /// <summary>
        /// Clear comand
        /// </summary>
        public static RoutedCommand tbClearCmd = new RoutedCommand("Clear", typeof(EventReportingView));

        #endregion // Commanding

        #region public enum EventReportingParent

        /// <summary>
        /// Windows owner information
        /// </summary>
        public enum EventReportingParent
        {
            /// <summary>
            /// CALRILIO
            /// </summary>
            CALRILIO,

            /// <summary>
            /// SUT
            /// </summary>
            SUT,

            /// <summary>
            /// DCE
            /// </summary>
            DCE
        }

        #endregion // public enum EventReportingParent

        #region Private members

        /// <summary>
        /// Read only during construction to choose the branding.
        /// </summary>
        private BrandDocument m_brandDocument;
        /// <summary>
        /// Stays null when no language source is given; only SetLanguageBindings reads it.
        /// </summary>
        private XmlDataProvider m_languageSource;

        #endregion // Private members
    }
}
