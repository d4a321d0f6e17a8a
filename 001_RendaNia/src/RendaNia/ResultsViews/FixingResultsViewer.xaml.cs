/*
 * Shows the application's shared log entries in a WPF window, with toggle buttons that hide or
 * show errors, warnings and messages, a counter text for each kind, a clear command, a copy
 * context menu and a sortable column. The constructor loads texts from an XML data provider and
 * applies icons from a look-and-feel or theme object, or from image files next to the executable.
 * It then copies Logger.Entries under a lock into an ObservableCollection and sets up the context
 * menu, counters, toggles and filter, in that order. The three visibility flags are static, so all
 * viewers share them and each new one starts from the last choice. Filtering writes IsVisible on
 * each entry, and the view's filter predicate reads that flag back, while the counters come from
 * Logger rather than from the list.
 */
#pragma warning disable 1591

namespace App
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;

    /// <summary>
    /// Viewer for the logged errors, warnings and messages.
    /// </summary>
    public partial class LogWindow : Window
    {
        #region Data

        #region private strings

        /// <summary>
        /// Overwritten with the constructor's desc argument after StringsSetup has run.
        /// </summary>
        private string XmlDescription = "";

        /// <summary>
        /// Each singular and plural pair is appended after a count in ShowOrFillPages; the singular
        /// forms also label each kind in lines copied by CopyLine.
        /// </summary>
        private string XmlErrorSingular = "";

        private string XmlErrorsPlural = "";

        private string XmlWarningSingular = "";

        private string XmlWarningsPlural = "";

        private string XmlMessageSingular = "";

        private string XmlMessagesPlural = "";

        /// <summary>
        /// Passed twice to the confirmation dialog in tbClearExecute.
        /// </summary>
        private string XmlClearPrompt = "";

        private string XmlExtraText1 = "";

        private string XmlExtraText2 = "";

        private string XmlExtraText3 = "";

        private string XmlExtraText4 = "";

        /// <summary>
        /// Keeps a default label so the context menu item has a header when no XML data is supplied
        /// and StringsSetup never runs.
        /// </summary>
        private string XmlCopyMenuItem = "Copy";

        #endregion private strings

        /// <summary>
        /// Handy routed commands for our toolbar buttons.
        /// </summary>
        public static RoutedCommand tbSaveCmd;
        /// <summary>
        /// Both commands are created once in the static constructor and shared by every window
        /// instance.
        /// </summary>
        public static RoutedCommand tbClearCmd;

        #region private data

        /// <summary>
        /// Source of the localized texts and bindings; it stays null when the constructor gets no
        /// XML data.
        /// </summary>
        private XmlDataProvider MyXmlData;
        /// <summary>
        /// Only its LookAndFeel or ThemeResources subtypes change the window's settings and icons.
        /// </summary>
        private SettingsBase MyResultsHandler;
        /// <summary>
        /// Decides whether the extra column is kept and whether copied lines include the entry
        /// source; only Direct keeps both.
        /// </summary>
        private SourceMode PaneType;

        /// <summary>
        /// Static, so the filter choice is shared by all viewers and survives closing one; each
        /// flag starts true from the static constructor.
        /// </summary>
        private static bool EventView_Errors;
        private static bool EventView_Warnings;
        private static bool EventView_Messages;

        /// <summary>
        /// Starts at its default value, Ascending, so the first SortByColumn call switches it to
        /// Descending.
        /// </summary>
        private ListSortDirection TheSortDirection;

        #endregion private data

        #endregion Data

        #region enums

        /// <summary>
        /// Sorted and Filtered are treated alike; both drop the extra column in the constructor.
        /// </summary>
        public enum SourceMode
        {
            Direct = 0,
            Sorted = 1,
            Filtered = 2,
        }

        #endregion enums

        #region static methods

        /// <summary>
        /// Runs once before the class is first used, so the commands and filter flags are set
        /// before any instance constructor reads them.
        /// </summary>
        static LogWindow()
        {
            // Create the routed commands.
            tbSaveCmd = new RoutedCommand("tbSave", typeof(LogWindow));
            tbClearCmd = new RoutedCommand("tbClear", typeof(LogWindow));

            EventView_Errors = true;
            EventView_Warnings = true;
            EventView_Messages = true;
        }

        #endregion static methods

        #region Constructors

        /// <summary>
        /// Creates the viewer.
        /// </summary>
        /// <param name="settings">Look and feel provider, may be null.</param>
        /// <param name="xmlData">XML Data.</param>
        /// <param name="mode">How the entries are shown.</param>
        /// <param name="desc">Description of the pane.</param>
        public LogWindow(
            SettingsBase settings,
            XmlDataProvider xmlData,
            SourceMode mode,
            string desc)
        {
            // Any failure below, such as a missing resource or an unknown mode, is caught at the
            // end and shown in a message box.
            try
            {
                // Must run first, because every named control used below, such as the icons,
                // toggles and LogList, is created here.
                InitializeComponent();

                // Without XML data the text fields keep their initial values, and no title or
                // tooltip bindings are made.
                if (xmlData != null)
                {
                    MyXmlData = xmlData;
                    StringsSetup();
                }

                // Looked up once and applied to all five icons in whichever branch runs;
                // FindResource throws if the key cannot be found.
                var s = (Style)FindResource("ViewerIconColoring");

                MyResultsHandler = settings;

                if (MyResultsHandler != null)
                {
                    // LookAndFeel is tested before ThemeResources; a settings object of any other
                    // SettingsBase type leaves the window settings and icons untouched.
                    if (MyResultsHandler is LookAndFeel)
                    {
                        var lookAndFeel = (LookAndFeel)MyResultsHandler;

                        lookAndFeel.ApplyWindowSettings(LookAndFeel.Windows.LogWindow, this);

                        ErrorsIcon.Source = lookAndFeel.LoadImage(LookAndFeel.Images.Errors);
                        ErrorsIcon.Style = s;

                        WarningsIcon.Source = lookAndFeel.LoadImage(LookAndFeel.Images.Warnings);
                        WarningsIcon.Style = s;

                        MessagesIcon.Source = lookAndFeel.LoadImage(LookAndFeel.Images.Messages);
                        MessagesIcon.Style = s;

                        SaveIcon.Source = lookAndFeel.LoadImage(LookAndFeel.Images.Save);
                        SaveIcon.Style = s;

                        ClearIcon.Source = lookAndFeel.LoadImage(LookAndFeel.Images.Clear);
                        ClearIcon.Style = s;
                    }
                    else if (MyResultsHandler is ThemeResources)
                    {
                        var theme = (ThemeResources)MyResultsHandler;

                        theme.ApplyWindowSettings(ThemeResources.Windows.LogWindow, this);

                        ErrorsIcon.Source = theme.GetImage(ThemeResources.Images.Errors);
                        ErrorsIcon.Style = s;

                        WarningsIcon.Source = theme.GetImage(ThemeResources.Images.Warnings);
                        WarningsIcon.Style = s;

                        MessagesIcon.Source = theme.GetImage(ThemeResources.Images.Messages);
                        MessagesIcon.Style = s;

                        SaveIcon.Source = theme.GetImage(ThemeResources.Images.Save);
                        SaveIcon.Style = s;

                        ClearIcon.Source = theme.GetImage(ThemeResources.Images.Clear);
                        ClearIcon.Style = s;
                    }
                }
                else
                {
                    // With no settings object, the icons are read from image files under the
                    // executable's base directory.
                    string exeDir = AppDomain.CurrentDomain.BaseDirectory;

                    this.Icon = ImageLoader.LoadFrame(Path.Combine(exeDir, ""));

                    ErrorsIcon.Source = ImageLoader.LoadBitmap(Path.Combine(
                        exeDir,
                        "own_icon_set_1", "icon_own-blue-error-micro_16x16.png"));
                    ErrorsIcon.Style = s;

                    WarningsIcon.Source = ImageLoader.LoadBitmap(Path.Combine(
                        exeDir,
                        "own_icon_set_1", "icon_own-blue-alert-micro_16x16.png"));
                    WarningsIcon.Style = s;

                    MessagesIcon.Source = ImageLoader.LoadBitmap(Path.Combine(
                        exeDir,
                        "own_icon_set_1", "icon_own-blue-success-micro_16x16.png"));
                    MessagesIcon.Style = s;

                    SaveIcon.Source = ImageLoader.LoadBitmap(Path.Combine(
                        exeDir,
                        "own_icon_set_1", "icon_own_save_micro_16x16.png"));
                    SaveIcon.Style = s;

                    ClearIcon.Source = ImageLoader.LoadBitmap(Path.Combine(
                        exeDir,
                        "own_icon_set_1", "icon_own_clear_formatting_micro_16x16.png"));
                    ClearIcon.Style = s;
                }

                this.XmlDescription = desc;

                this.PaneType = mode;

                switch (this.PaneType)
                {
                    case SourceMode.Direct:
                        break;

                    case SourceMode.Sorted:
                    case SourceMode.Filtered:
                        RemoveExtraColumn();
                        break;

                    default:
                        // An undefined value such as (SourceMode)3 ends up here and is reported by
                        // the catch at the end of the constructor.
                        throw new Exception("");
                }

                // The entries are copied into a new collection while the lock on Logger.Entries is
                // held; the list shows this copy, and tbClearExecute empties only the copy.
                lock (Logger.Entries)
                {
                    LogList.ItemsSource = new ObservableCollection<LogEntry>(Logger.Entries);
                }

                // SetupContextMenu reads XmlCopyMenuItem, so it has to follow StringsSetup;
                // DoTheListViewSetup needs the ItemsSource set above and applies the shared flags
                // that UpdateToggles has just mirrored onto the buttons.
                SetupContextMenu();
                ShowOrFillPages();
                UpdateToggles();
                DoTheListViewSetup();
            }
            catch (Exception ex)
            {
                // The error is reported here and not rethrown, so the window object is still
                // created.
                MessageBoxResult r2 = System.Windows.MessageBox.Show("PreferencesWindow - " + ", " + ex.ToString());
            }
        }

        /// <summary>
        /// Creates the viewer with a given window style.
        /// </summary>
        /// <param name="myResultsViewerStyle">Generic WPF style for a viewer.</param>
        /// <param name="settings">Look and feel provider, may be null.</param>
        /// <param name="xmlData">XML Data.</param>
        /// <param name="mode">How the entries are shown.</param>
        /// <param name="desc">Description of the pane.</param>
        public LogWindow(
            Style myResultsViewerStyle,
            SettingsBase settings,
            XmlDataProvider xmlData,
            SourceMode mode,
            string desc)
            : this(settings, xmlData, mode, desc)
        {
            // Runs after the chained constructor has finished, so this style is set after the
            // look-and-feel window settings.
            this.Style = myResultsViewerStyle;
        }

        #endregion Constructors

        #region Event Handlers

        #region Styler button events

        /// <summary>
        /// Save is enabled only when entries exist and at least one kind is both shown and has a
        /// positive counter. Example: with 2 warnings, no errors or messages, and the warnings
        /// toggle off, the errors and messages checks find zero counts, the warnings check is
        /// skipped, and CanExecute ends false.
        /// </summary>
        private void tbSaveCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!AnyThingInTheErrorsYet())
            {
                e.CanExecute = false;
                return;
            }

            // With all three kinds hidden, save stays disabled even when entries exist.
            if (!EventView_Errors && !EventView_Warnings && !EventView_Messages)
            {
                e.CanExecute = false;
                return;
            }

            if (EventView_Errors)
            {
                if (DirtyOfExtension("errors"))
                {
                    e.CanExecute = true;
                    return;
                }
            }

            if (EventView_Warnings)
            {
                if (DirtyOfExtension("warnings"))
                {
                    e.CanExecute = true;
                    return;
                }
            }

            if (EventView_Messages)
            {
                if (DirtyOfExtension("messages"))
                {
                    e.CanExecute = true;
                    return;
                }
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// Asks for confirmation first; only a Yes answer resets Logger's counters, empties this
        /// window's copy of the entries and refreshes the counter texts.
        /// </summary>
        private void tbClearExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var r = MessageBoxResult.None;

            var dialog = new MessageDialog(this, this.XmlClearPrompt, this.XmlClearPrompt + "");

            r = dialog.Show();

            if (r == MessageBoxResult.Yes)
            {
                // The reset and the clearing run under the same lock that guards the copy made in
                // the constructor.
                lock (Logger.Entries)
                {
                    Logger.ResetCounters();

                    ((ObservableCollection<LogEntry>)this.LogList.ItemsSource).Clear();

                    // Rebuilds the counter texts and the clear button state from Logger's values
                    // after the reset.
                    ShowOrFillPages();
                }
            }
        }

        private void tbClearCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the same test as the first save check: true when any of the three counters is
            // above zero.
            bool result = AnyThingInTheErrorsYet();

            e.CanExecute = result;
        }

        #endregion Styler button events

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void toggleButtonErrors_Click(object sender, RoutedEventArgs e)
        {
            bool? t = ErrorsToggle.IsChecked;

            // A null, indeterminate state counts as hidden, and the list filter is rebuilt at
            // once.
            EventView_Errors = t.HasValue && t.Value;

            this.DoTheListViewSetup();
        }

        private void toggleButtonWarnings_Click(object sender, RoutedEventArgs e)
        {
            bool? t = WarningsToggle.IsChecked;

            EventView_Warnings = t.HasValue && t.Value;

            this.DoTheListViewSetup();
        }

        private void toggleButtonMessages_Click(object sender, RoutedEventArgs e)
        {
            bool? t = MessagesToggle.IsChecked;

            EventView_Messages = t.HasValue && t.Value;

            this.DoTheListViewSetup();
        }

        private void ctxCopyExecute(object sender, ExecutedRoutedEventArgs e)
        {
            this.CopyLine();
        }

        private void ctxCopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool theGoAhead = true;

            // Copy is offered only when at least one row is selected.
            if (this.LogList.SelectedItems.Count <= 0)
            {
                theGoAhead = false;
            }

            e.CanExecute = theGoAhead;
        }

        #endregion Event Handlers

        #region Event support methods

        /// <summary>
        /// Reads the texts from the XML data and binds the title and tooltips to it.
        /// </summary>
        private void StringsSetup()
        {
            // Any failure, such as a node that is not found, is rethrown wrapped with the original
            // exception text and lands in the constructor's catch.
            try
            {
                // These texts are copied once, so later changes to the XML data do not affect the
                // counters, the clear prompt or copied lines, unlike the bound title and tooltips
                // below.
                this.XmlErrorSingular = this.MyXmlData.Document.SelectSingleNode("").InnerText;
                this.XmlErrorsPlural = this.MyXmlData.Document.SelectSingleNode("").InnerText;
                this.XmlWarningSingular = this.MyXmlData.Document.SelectSingleNode("").InnerText;
                this.XmlWarningsPlural = this.MyXmlData.Document.SelectSingleNode("").InnerText;
                this.XmlMessageSingular = this.MyXmlData.Document.SelectSingleNode("").InnerText;
                this.XmlMessagesPlural = this.MyXmlData.Document.SelectSingleNode("").InnerText;
                this.XmlClearPrompt = this.MyXmlData.Document.SelectSingleNode("").InnerText;
                this.XmlExtraText1 = this.MyXmlData.Document.SelectSingleNode("").InnerText;
                this.XmlExtraText2 = this.MyXmlData.Document.SelectSingleNode("").InnerText;
                this.XmlExtraText3 = this.MyXmlData.Document.SelectSingleNode("").InnerText;
                this.XmlExtraText4 = this.MyXmlData.Document.SelectSingleNode("").InnerText;
                this.XmlCopyMenuItem = this.MyXmlData.Document.SelectSingleNode("").InnerText;

                Binding binding = null;

                // Each binding uses MyXmlData as its source, so the title and tooltips follow the
                // provider's document.
                binding = new Binding();
                binding.Source = this.MyXmlData;
                binding.XPath = "";
                this.SetBinding(Window.TitleProperty, binding);

                binding = new Binding();
                binding.Source = this.MyXmlData;
                binding.XPath = "";
                this.ErrorsToggle.SetBinding(FrameworkElement.ToolTipProperty, binding);

                binding = new Binding();
                binding.Source = this.MyXmlData;
                binding.XPath = "";
                this.WarningsToggle.SetBinding(FrameworkElement.ToolTipProperty, binding);

                binding = new Binding();
                binding.Source = this.MyXmlData;
                binding.XPath = "";
                this.MessagesToggle.SetBinding(FrameworkElement.ToolTipProperty, binding);

                binding = new Binding();
                binding.Source = this.MyXmlData;
                binding.XPath = "";
                this.ClearButton.SetBinding(FrameworkElement.ToolTipProperty, binding);

                binding = new Binding();
                binding.Source = this.MyXmlData;
                binding.XPath = "";
                this.SaveButton.SetBinding(FrameworkElement.ToolTipProperty, binding);
            }
            catch (Exception ex)
            {
                throw new Exception("" + ex.ToString());
            }
        }

        /// <summary>
        /// Removes the column that is only shown for direct sources.
        /// </summary>
        private void RemoveExtraColumn()
        {
            try
            {
                // The cast expects LogList to use a GridView; any other view throws, and the error
                // is rethrown wrapped.
                var gridView = (GridView)this.LogList.View;

                // Returning right after the removal stops the loop from enumerating a collection
                // it has just changed, so only the first matching column is removed.
                foreach (GridViewColumn column in gridView.Columns)
                {
                    if (column.Header.Equals(""))
                    {
                        gridView.Columns.Remove(column);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("" + ex.ToString());
            }
        }

        /// <summary>
        /// Updates the counters of the toggle buttons and the clear button state.
        /// </summary>
        private void ShowOrFillPages()
        {
            // The clear button follows the total Logger.Entries count, while the three texts use
            // Logger's per-kind counters.
            if (Logger.Entries.Count > 0)
            {
                this.ClearButton.IsEnabled = true;
            }
            else
            {
                this.ClearButton.IsEnabled = false;
            }

            string errorsText;
            string warningsText;
            string messagesText;

            // Example: ErrorCount 1 gives "1" followed by the singular text, 3 gives "3" followed
            // by the plural, and 0 shows only the plural text with no number.
            if (Logger.ErrorCount > 0)
            {
                errorsText = string.Empty;

                if (Logger.ErrorCount == 1)
                {
                    errorsText = "" + this.XmlErrorSingular;
                }
                else
                {
                    errorsText = "" + this.XmlErrorsPlural;
                }

                int count = Logger.ErrorCount;
                this.ErrorsCount.Text = count.ToString() + errorsText;
            }
            else
            {
                this.ErrorsCount.Text = "" + this.XmlErrorsPlural;
            }

            if (Logger.WarningCount > 0)
            {
                warningsText = string.Empty;

                if (Logger.WarningCount == 1)
                {
                    warningsText = "" + this.XmlWarningSingular;
                }
                else
                {
                    warningsText = "" + this.XmlWarningsPlural;
                }

                int count = Logger.WarningCount;
                this.WarningsCount.Text = count.ToString() + warningsText;
            }
            else
            {
                this.WarningsCount.Text = "" + this.XmlWarningsPlural;
            }

            if (Logger.MessageCount > 0)
            {
                messagesText = string.Empty;

                if (Logger.MessageCount == 1)
                {
                    messagesText = "" + this.XmlMessageSingular;
                }
                else
                {
                    messagesText = "" + this.XmlMessagesPlural;
                }

                int count = Logger.MessageCount;
                this.MessagesCount.Text = count.ToString() + messagesText;
                // This return only skips the zero case below; messages follow the same pattern as
                // errors and warnings.
                return;
            }

            this.MessagesCount.Text = "" + this.XmlMessagesPlural;
        }

        /// <summary>
        /// Sets the toggle buttons from the current filter flags.
        /// </summary>
        private void UpdateToggles()
        {
            // Setting IsChecked in code does not raise Click, so the filter is not rebuilt here;
            // the constructor calls DoTheListViewSetup next.
            this.ErrorsToggle.IsChecked = EventView_Errors;
            this.WarningsToggle.IsChecked = EventView_Warnings;
            this.MessagesToggle.IsChecked = EventView_Messages;
        }

        /// <summary>
        /// Marks each entry visible or hidden by its kind and reapplies the filter.
        /// </summary>
        private void DoTheListViewSetup()
        {
            // The default view is shared for this ItemsSource, so the filter set here and the sort
            // set in SortByColumn act on the same view.
            ICollectionView v = CollectionViewSource.GetDefaultView(LogList.ItemsSource);

            // Clearing the filter first makes LogList.Items hold every entry, so hidden entries
            // can be marked visible again before the filter is set back.
            v.Filter = null;

            foreach (LogEntry xe in this.LogList.Items)
            {
                // Entries of any kind other than these three keep their previous IsVisible value.
                switch (xe.EventKind)
                {
                    case LogEntry.EventType.Error:
                        xe.IsVisible = EventView_Errors;
                        break;

                    case LogEntry.EventType.Warning:
                        xe.IsVisible = EventView_Warnings;
                        break;

                    case LogEntry.EventType.Message:
                        xe.IsVisible = EventView_Messages;
                        break;
                }
            }

            // Assigning the filter makes the view run MatchesFilter again over all entries.
            v.Filter = MatchesFilter;
        }

        /// <summary>
        /// Filter predicate for the list view.
        /// </summary>
        /// <param name="o">A log entry.</param>
        /// <returns>"True" if the entry is visible.</returns>
        public bool MatchesFilter(object o)
        {
            // The cast expects the view to hold only LogEntry items.
            return ((LogEntry)o).IsVisible;
        }

        /// <summary>
        /// Toggles the sort direction and sorts the list.
        /// </summary>
        private void SortByColumn()
        {
            // Each call flips the direction before sorting, so repeated calls alternate
            // Descending, Ascending, Descending, starting from the field's initial Ascending
            // value.
            ICollectionView view;
            SortDescription sortDescription = default(SortDescription);

            try
            {
                this.Cursor = Cursors.Wait;

                switch (TheSortDirection)
                {
                    case ListSortDirection.Ascending:
                        TheSortDirection = ListSortDirection.Descending;
                        break;

                    case ListSortDirection.Descending:
                        TheSortDirection = ListSortDirection.Ascending;
                        break;
                }

                view = CollectionViewSource.GetDefaultView(LogList.ItemsSource);
                // Clearing first makes this single sort description replace any earlier one.
                view.SortDescriptions.Clear();
                sortDescription = new SortDescription("", TheSortDirection);
                view.SortDescriptions.Add(sortDescription);
                view.Refresh();

                this.Cursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                // Failures are logged as a new error entry through Logger.Dispatch and are not
                // thrown.
                Logger.Dispatch(new LogEntry(
                    TraceBuffer.FindValue("") + TraceBuffer.Localize(ex.ToString()),
                    LogEntry.EventType.Error));
            }
        }

        /// <summary>
        /// Tells whether there are entries of the given kind.
        /// </summary>
        private bool DirtyOfExtension(string kind)
        {
            // The kind is lower-cased before matching, so "Warnings" and "warnings" give the same
            // result; an unknown kind falls through to the throw below.
            switch (kind.ToLower(new CultureInfo("", false)))
            {
                case "errors":
                    return Logger.ErrorCount > 0;

                case "warnings":
                    return Logger.WarningCount > 0;

                case "messages":
                    return Logger.MessageCount > 0;
            }

            throw new Exception("");
        }

        /// <summary>
        /// Tells whether there are any entries at all.
        /// </summary>
        private bool AnyThingInTheErrorsYet()
        {
            try
            {
                // Stops at the first kind whose counter is above zero.
                return DirtyOfExtension("errors")
                    || DirtyOfExtension("warnings")
                    || DirtyOfExtension("messages");
            }
            catch (Exception ex)
            {
                throw new Exception("" + ex.ToString());
            }
        }

        /// <summary>
        /// Adds the copy entry to the list's context menu.
        /// </summary>
        private void SetupContextMenu()
        {
            // A fresh menu replaces any menu LogList had, so the copy item is its only entry.
            LogList.ContextMenu = new ContextMenu();

            // A new command is made for each window; its binding on the window connects the menu
            // item to ctxCopyExecute and ctxCopyCanExecute as the routed command travels up from
            // the list.
            var copyCommand = new RoutedCommand("Copy", typeof(LogWindow));
            var copyBinding = new CommandBinding(copyCommand, this.ctxCopyExecute, this.ctxCopyCanExecute);
            this.CommandBindings.Add(copyBinding);

            var copyItem = new MenuItem();
            copyItem.Header = this.XmlCopyMenuItem;
            copyItem.Command = copyCommand;
            LogList.ContextMenu.Items.Add(copyItem);
        }

        /// <summary>
        /// Copies the selected entries to the clipboard.
        /// </summary>
        private void CopyLine()
        {
            var builder = new StringBuilder();
            // Fields are joined with the current culture's list separator, so each copied line is
            // delimited text.
            string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

            // Each selected entry becomes one line: the kind text, time, category, the source only
            // in Direct mode, then the entry text.
            foreach (LogEntry entry in this.LogList.SelectedItems)
            {
                switch (entry.EventKind)
                {
                    case LogEntry.EventType.Error:
                        builder.Append(this.XmlErrorSingular + separator);
                        break;

                    case LogEntry.EventType.Warning:
                        builder.Append(this.XmlWarningSingular + separator);
                        break;

                    case LogEntry.EventType.Message:
                        builder.Append(this.XmlMessageSingular + separator);
                        break;
                }

                builder.Append(entry.Time + separator);
                builder.Append(entry.Category + separator);

                // Matches the constructor, which keeps the extra column only in Direct mode.
                if (this.PaneType == SourceMode.Direct)
                {
                    builder.Append(entry.Source + separator);
                }

                builder.Append(entry.Text);
                builder.Append(Environment.NewLine);
            }

            Clipboard.SetText(builder.ToString());
        }

        #endregion Event support methods

        private void GridViewColumnHeaderClickedHandler(
            object sender,
            RoutedEventArgs e)
        {
            var headerClicked = e.OriginalSource as GridViewColumnHeader;

            // Clicks that do not come from a header with a column return early, because there is
            // nothing to sort on.
            if (headerClicked == null || headerClicked.Column == null)
            {
                return;
            }

            // Only clicks on one specific column header trigger sorting; every other column
            // returns here.
            if ((string)headerClicked.Column.Header != "")
            {
                return;
            }

            SortByColumn();

            // After SortByColumn has flipped the direction, the header template is chosen from the
            // window's resources by the new direction.
            switch (TheSortDirection)
            {
                default:
                    return;

                case ListSortDirection.Ascending:
                    headerClicked.Column.HeaderTemplate =
                        this.Resources["HeaderTemplateDESC"] as DataTemplate;

                    break;

                case ListSortDirection.Descending:
                    headerClicked.Column.HeaderTemplate =
                        this.Resources["HeaderTemplateACS"] as DataTemplate;

                    break;
            }
        }
    }
}
#pragma warning restore 1591
