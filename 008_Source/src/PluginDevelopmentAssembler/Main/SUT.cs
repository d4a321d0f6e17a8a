/*
 * Runs a four-step wizard: choose a configuration file, set port settings, confirm the selected
 * nodes, then show progress and the result. The four pages are built once into one grid and mapped
 * by step in _views, and ConfigurePage hides every page but the current one. Moving forward goes
 * through GoToNextPage: ValidateStep pushes the current page's input into the shared
 * DomainContext, then AdvanceStep changes the step, the page is shown and the buttons are updated.
 * Command-line arguments can load a configuration and jump straight to the last step. A two-second
 * timer refreshes the status text and log counters, and each logged entry pops up a message box
 * unless an unattended run detaches that handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DeviceScan;

namespace App
{
    /// <summary>
    /// Main wizard window
    /// </summary>
    public partial class MainWindow2 : Window, IStatusHost, IRuntimeOptions, IAppendable
    {
        /// <summary>
        /// Exposed through Shutdown and, under another name, through IRuntimeOptions.AutoStart;
        /// this class only stores it.
        /// </summary>
        private bool _shutdown;
        /// <summary>
        /// Empty means no output file was given; the constructor writes the log to this path only
        /// when it is non-empty.
        /// </summary>
        private string _outputFile = string.Empty;
        /// <summary>
        /// Text shown in the status bar on the next timer tick; each tick overwrites it with the
        /// visible page's own StatusMessage.
        /// </summary>
        private string _status = string.Empty;
        /// <summary>
        /// Shared by reference with the port, confirm and progress pages, which receive it in their
        /// constructors.
        /// </summary>
        private DomainContext _domain;
        /// <summary>
        /// The page currently shown; the open-file and recent-files commands are enabled only while
        /// it is the first page.
        /// </summary>
        private UIElement _child;
        private DispatcherTimer _timer;
        private PortSettingsControl _portPage;
        private VcxPathPanel _vcxPage;
        private ConfirmPanel _confirmPage;
        private ProgressPage _progressPage;
        /// <summary>
        /// Full path of the help PDF in the application's base directory.
        /// </summary>
        private string _help;
        /// <summary>
        /// Keys are boxed WizardStep values; lookups such as _views[_currentPage] find them because
        /// boxed enums compare by value.
        /// </summary>
        private Hashtable _views;
        /// <summary>
        /// Starts at Start because that member is 0, the enum's default value.
        /// </summary>
        private WizardStep _currentPage;
        private bool _debug;
        /// <summary>
        /// Starts true and is cleared by the autorun or batch command-line tokens; AutoScan then
        /// returns false whatever the options say.
        /// </summary>
        private bool _autoScan;
        private RecentFilesMenu _tdm;
        private ConfigLoader _configLoader;

        public static RoutedCommand RecentFilesMenuCmd = new RoutedCommand();
        public static RoutedCommand CheckForUpdatesMenuCmd = new RoutedCommand();
        public static RoutedCommand AboutMenuCmd = new RoutedCommand();
        public static RoutedCommand ExportEventsCmd = new RoutedCommand();

        #region Constructors
        /// <summary>
        /// The order of steps matters: the domain must exist before CreatePages passes it to the
        /// pages, and the pages must exist before BuildViews, UpdateButtons and HookPageEvents use
        /// them.
        /// </summary>
        public MainWindow2()
        {
            this._help = string.Concat(AppDomain.CurrentDomain.BaseDirectory, "SUT.pdf");
            this._debug = AppStartup.CurrentOptions.DebugOptions.LogActive;
            this._autoScan = true;
            this._configLoader = new ConfigLoader(this);
            // Registered early so exceptions that go unhandled during the rest of startup are also
            // logged and shown.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            InitializeComponent();
            // From here on every logged entry raises a modal message box, until ProcessCommandLine
            // removes this handler for unattended runs.
            Logger.EntryAdded += new ProgressReportHandler(LogEventToEventList);
            this.LoadImages();
            // No page exists yet at this point, so this call only applies the language.
            this.DisposePanels();
            this._domain = new DomainContext();

            //Handle Command Line Options
            if (AppStartup.CurrentOptions.HMIOptions.Port != 0u)
            {
                this._domain.Settings.Port = AppStartup.CurrentOptions.HMIOptions.Port;
            }
            if (AppStartup.CurrentOptions.HMIOptions.BaudRate != 0u)
            {
                this._domain.Settings.BaudRate = AppStartup.CurrentOptions.HMIOptions.BaudRate;
            }
            if (AppStartup.CurrentOptions.HMIOptions.Timeout != 0u)
            {
                this._domain.Settings.Timeout = AppStartup.CurrentOptions.HMIOptions.Timeout;
            }
            // A failure while setting up the recent-files menu is only logged, and startup goes
            // on.
            try
            {
                _tdm = new RecentFilesMenu();
                // Recent files are kept under the current user's registry hive, in a key built
                // from looked-up strings and the company and product names.
                _tdm.Attach(this, this.recentFilesMenuItem, null, Microsoft.Win32.Registry.CurrentUser, string.Concat(StringLookup.Get(5835), AppStartup.GetCompanyName(), StringLookup.Get(4677), AppStartup.GetProductName()), RecentFilesMenu.MenuTarget.Recent);
            }
            catch (Exception ex)
            {
                Logger.Record(new LogEntry(string.Concat(StringLookup.Get(5854), TraceBuffer.FindValue(ex.Message)), LogEntry.EventType.Error));
            }
            // CreatePages must run before BuildViews, because BuildViews stores references to the
            // pages it creates.
            this.CreatePages();
            this.BuildViews();
            this.UpdateButtons();
            this.HookPageEvents();
            this.StartStatusTimer();
            _status = StringLookup.Get(5911);
            // With the debug flag set, the process ends here with code 0, before the splash is
            // closed or any command line is processed.
            if (((AppStartup)Application.Current).HasDebugFlag)
            {
                Environment.Exit(0);
                return;
            }
            ((AppStartup)Application.Current).Splash.Close(TimeSpan.Zero);
            try
            {
                // Arguments cached at startup are processed only after the window and its pages
                // are fully set up.
                if (AppStartup.CachedFileList.Count > 0)
                {
                    this.ProcessCommandLine(AppStartup.CachedFileList);
                }
            }
            catch (Exception ex)
            {
                Logger.Dispatch(new LogEntry(string.Concat(StringLookup.Get(5922), ex.Message), LogEntry.EventType.Error));
                // When an unattended run was requested, a failure ends the process with exit code
                // 1, writing the log to the output file first if one was set; interactive runs
                // keep the window open. _autoScan is false only if the autorun or batch token was
                // read before the failing argument.
                if (!this._autoScan)
                {
                    if (this.Outputfile != string.Empty)
                    {
                        try
                        {
                            Logger.Write(true, false, false, this.Outputfile, AppStartup.GetProductName());
                        }
                        catch (Exception)
                        {
                        }
                    }
                    Environment.Exit(1);
                }
            }
        }
        #endregion

        #region File menu items handlers
        /// <summary>
        /// Open file menu handler: choose a package and open it
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenFileMenuExecute(object sender, ExecutedRoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "VCX files (*.vcx)|*.vcx";
            // ShowDialog returns a nullable bool, and only an explicit true means the user picked
            // a file.
            if (dialog.ShowDialog(this) == true)
            {
                // Opens the file and tries to move on; ValidateStep then checks the file through
                // the domain.
                LoadVcx(dialog.FileName);
            }
        }

        /// <summary>
        /// Open file menu CanExecute handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenFileMenuCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool enable = false;
            // Files can be opened only on the first page, where the path is entered.
            if (this._child is VcxPathPanel)
            {
                enable = true;
            }
            e.CanExecute = enable;
        }

        private void RecentFilesMenuExecute(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Open a file chosen in the recent files menu
        /// </summary>
        /// <param name="file"></param>
        public void Append(string file)
        {
            // A file picked from the recent-files menu is only set on the first page; the wizard
            // does not move on until the user presses Next.
            OpenVcx(file, false);
        }

        /// <summary>
        /// RecentFilesMenu CanExecute handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RecentFilesMenuCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool enable = false;
            if (this._child is VcxPathPanel)
            {
                enable = true;
            }
            e.CanExecute = enable;
        }

        #endregion

        #region File/Exit menu item Click Handler
        /// <summary>
        /// Exit the application
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExitMenuExecute(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void ExitMenuCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region Edit/Options menu item Handler
        private void OptionsMenuExecute(object sender, ExecutedRoutedEventArgs e)
        {
            OptionsWindow options = new OptionsWindow();
            options.Owner = this;
            bool? result = options.ShowDialog();
        }

        private void OptionsMenuCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region Help/Contents menu item Click Handler
        /// <summary>
        /// Open the help file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentsMenuExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // UseShellExecute lets the shell open the PDF with whatever viewer is associated with
            // that type.
            Process.Start(new ProcessStartInfo(_help) { WorkingDirectory = Environment.SystemDirectory, UseShellExecute = true });
        }

        /// <summary>
        /// Contents CanExecute Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentsMenuCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The menu entry is disabled when the help PDF is not present.
            e.CanExecute = System.IO.File.Exists(_help);
        }

        private void CheckForUpdatesMenuExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // false asks for a visible, non-silent update check.
            this.MenuManager_CheckForUpdatesMenuExecute(false);
        }

        /// <summary>
        /// Check for updates CanExecute Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckForUpdatesMenuCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Update checks are blocked while the domain is busy.
            e.CanExecute = !this._domain.IsBusy;
        }

        private void AboutMenuExecute(object sender, ExecutedRoutedEventArgs e)
        {
            MainWindow about = new MainWindow();
            about.Owner = this;
            bool? result = about.ShowDialog();
        }

        private void ExportEventsMenuExecute(object sender, ExecutedRoutedEventArgs e)
        {
            MainWindow3 expOfflineEvents = new MainWindow3();
            expOfflineEvents.Owner = this;
            bool? result = expOfflineEvents.ShowDialog();
        }

        /// <summary>
        /// Help > About menu item CanExecute Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AboutMenuCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region Unhandled Exception Handler
        /// <summary>
        /// Display any unhandled exceptions in a MessageBox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            string msg = e.ExceptionObject.ToString();
            String sCaption = "Unhandled System Error";
            Logger.Dispatch(new LogEntry(String.Concat(sCaption, ", ", msg), LogEntry.EventType.Error));
            // The log is rotated before the blocking message box is shown.
            AppLog.RotateLog();
            MessageBoxResult res = MessageBox.Show(msg, sCaption);
        }
        #endregion

        #region Window Drop Handlers
        /// <summary>
        /// Window Drag Over Event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Drops are refused while the domain is busy.
            if (this._domain.IsBusy)
            {
                e.Effects = DragDropEffects.None;
            }
            else if ((BackDropFile(e) != null) && (BackDropFile(e).Contains(".vcx")))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            // Marking the event handled keeps child controls from applying their own drag
            // handling.
            e.Handled = true;
        }

        /// <summary>
        /// Window Drop Event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_PreviewDrop(object sender, DragEventArgs e)
        {
            e.Handled = true;
            string filename = BackDropFile(e);
            if ((filename != null) && (filename.Contains(".vcx")))
            {
                // Steps back one page at a time through the same handler as the Back button: from
                // Finish it resets the domain and goes straight to Start, and from Confirm it goes
                // to Configure and then Start. The loop ends because each call either lowers the
                // step or sets it to Start.
                while (this._currentPage != WizardStep.Start)
                {
                    BackButton_Click(this, null);
                }
                // The dropped file is set on the first page but not validated; the user still has
                // to press Next.
                _tdm.AddRecentFile(filename);
                this.VCXFileName = filename;
            }
        }
        #endregion

        private void LogEventToEventList(LogEntry e)
        {
            // Entry types other than the three handled below get no icon.
            MessageBoxImage image = MessageBoxImage.None;
            switch (e.Type)
            {
                case LogEntry.EventType.Error:
                    {
                        image = MessageBoxImage.Error;
                        break;
                    }
                case LogEntry.EventType.Warning:
                    {
                        image = MessageBoxImage.Warning;
                        break;
                    }
                case LogEntry.EventType.Message:
                    {
                        image = MessageBoxImage.Information;
                        break;
                    }
            }
            // One modal box is shown per entry, owned by the application's main window.
            MessageBoxResult res = MessageBox.Show(Application.Current.MainWindow, e.Message, StringLookup.Get(3741), MessageBoxButton.OK, image);
        }

        private void clickEventReport(object sender, MouseButtonEventArgs e)
        {
            // The report is opened only when at least one log entry exists.
            if (Logger.Entries.Count > 0)
            {
                // The wait cursor covers the construction of the report view and is reset once its
                // constructor returns.
                this.Cursor = Cursors.Wait;
                // The XML data provider comes from this window's resources, under a looked-up key.
                Window view = new RendaNia.EventReporting.EventReportingView(null, (XmlDataProvider)this.FindResource(StringLookup.Get(495)), RendaNia.EventReporting.EventReportingView.EventReportingParent.SUT, this.Title);
                this.Cursor = Cursors.Arrow;
                view.Owner = this;
                bool? result = view.ShowDialog();
            }
        }

        /// <summary>
        /// Update the status info
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void statusUpdateTimer_Tick(object sender, EventArgs e)
        {
            UpdateStatusMessage();
            UpdateEventCounters();
        }

        #region Window Load Event Handler
        /// <summary>
        /// Window Load event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Threading exceptions in the log are hidden unless debug logging is on.
            Logger.HideThreadingExceptions = !this.Debug;
            ApplyAutoCloseVisibility();
            if (AppStartup.CurrentOptions.GeneralOptions.AutomaticUpdateCheck)
            {
                // true runs the automatic check silently.
                this.MenuManager_CheckForUpdatesMenuExecute(true);
            }
            this.Activate();
        }
        #endregion

        #region Closing Event Handler
        /// <summary>
        /// Window Closing event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // When the domain is busy, answering No cancels the close; answering Yes sets exit
            // code 1 for the interrupted run before saving and shutting down. When it is not busy,
            // the exit code is left as it is.
            if (this._domain.IsBusy)
            {
                MessageBoxResult result = ConfirmClose();
                if (result == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
                AppStartup.ExitCode = 1;
                SaveAndShutdown();
                return;
            }
            SaveAndShutdown();
        }

        #endregion

        #region NextButton Click Event
        /// <summary>
        /// NextButton_Click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            GoToNextPage();
        }
        #endregion

        #region BackButton Click Event
        /// <summary>
        /// BackButton_Click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // From Finish, Back resets the domain and jumps straight to Start, skipping Confirm
            // and Configure.
            if (this._currentPage == WizardStep.Finish)
            {
                this._domain.Reset();
                this._currentPage = WizardStep.Start;
            }
            else
            {
                // This relies on consecutive enum values; for example Confirm (2) minus 1 gives
                // Configure (1).
                this._currentPage = this._currentPage - 1;
            }

            if (this._currentPage == WizardStep.Start)
            {
                // The domain is told each time the wizard returns to the first page.
                this._domain.ProcessIntroEvent();
            }
            this.ConfigurePage(this._views[this._currentPage] as UIElement);
            this.UpdateButtons();
        }
        #endregion

        /// <summary>
        /// Help button click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
        }

        #region private methods
        private void ApplyAutoCloseVisibility()
        {
            // The auto-close menu item takes its visibility from the check-for-updates visibility
            // option.
            this.autoCloseMenuItem.Visibility = AppStartup.CurrentOptions.GeneralOptions.CheckForUpdatesVisibility;
        }

        /// <summary>
        /// Start the external update tool
        /// </summary>
        /// <param name="value">true to check silently</param>
        private void MenuManager_CheckForUpdatesMenuExecute(bool value)
        {
            // Fills the updater settings from application resources, writes them to a temporary
            // XML file and starts the updater executable next to this assembly with that file and
            // the language as arguments; any failure is only logged.
            try
            {
                ToolUpdater.Settings settings = new ToolUpdater.Settings();
                settings.ProcessID = Convert.ToString(Process.GetCurrentProcess().Id);
                settings.Name = (String)Application.Current.Resources["IDS_CUSTOMIZATION_NAME"];
                settings.Vendor = (String)Application.Current.Resources["IDS_CUSTOMIZATION_VENDOR"];
                settings.BrandID = (String)Application.Current.Resources["IDS_CUSTOMIZATION_BRANDID"];
                settings.Version = (String)Application.Current.Resources["IDS_CUSTOMIZATION_VERSION"];
                settings.URL = (String)Application.Current.Resources["IDS_CUSTOMIZATION_8_IDS_WEB_UPDATE_URL"];
                // CodeBase is a URI; LocalPath turns it into a file-system path, whose directory
                // is used below to find the updater.
                System.Uri location = new System.Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
                settings.Path = location.LocalPath;
                settings.silent = value;
                // GetTempFileName creates an empty, uniquely named file, and the path is added to
                // the application's temporary-file list.
                string updateFile = System.IO.Path.GetTempFileName();
                AppStartup.TemporaryFiles.Add(updateFile);
                settings.XMLFile(updateFile);
                Process updateProcess = new Process();
                updateProcess.StartInfo.Arguments = string.Concat(StringLookup.Get(3823), updateFile, StringLookup.Get(3067), AppStartup.CurrentOptions.GeneralOptions.Language);
                updateProcess.StartInfo.FileName = string.Concat(System.IO.Path.GetDirectoryName(settings.Path), StringLookup.Get(3826));
                updateProcess.Start();
            }
            catch (Exception e)
            {
                Logger.Record(new LogEntry(string.Concat(TraceBuffer.FindValue(StringLookup.Get(3859)), TraceBuffer.FindValue(e.Message)), LogEntry.EventType.Error));
            }
        }

        /// <summary>
        /// Remember the configuration file and show it, optionally moving on to the next page
        /// </summary>
        private void OpenVcx(string filename, bool advance)
        {
            // The file enters the recent-files list before it is validated; validation happens
            // only in ValidateStep on the first page.
            this._tdm.AddRecentFile(filename);
            this.VCXFileName = filename;
            if (advance)
            {
                GoToNextPage();
            }
        }

        /// <summary>
        /// Reload the localized texts of the window and its pages
        /// </summary>
        public void DisposePanels()
        {
            try
            {
                // The language is applied first; the page texts are reloaded only once all four
                // pages exist, so during construction only the language is set.
                AppStartup.BootstrapperInstance.ApplyLanguage();
                if (_vcxPage != null)
                {
                    if (_portPage != null && _confirmPage != null && _progressPage != null)
                    {
                        _vcxPage.LocalizeTexts();
                        _portPage.LoadLabels();
                        _confirmPage.LocalizeTexts();
                        _progressPage.LocalizeTexts();
                    }
                }
            }
            catch (Exception e)
            {
                // Only the original exception's message text is carried into the new exception.
                throw new Exception(string.Concat(StringLookup.Get(3872), e.Message));
            }
        }

        /// <summary>
        /// Return the single existing file that was dropped, or null
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private string BackDropFile(DragEventArgs e)
        {
            // autoConvert true also accepts data that can be converted to the file-drop format.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                string[] files = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                // Exactly one item must be dropped; multiple files return null.
                if (files.Length == 1)
                {
                    // File.Exists is false for directories, so a dropped folder returns null.
                    if (System.IO.File.Exists(files[0]))
                    {
                        return files[0];
                    }
                }
            }
            return null;
        }

        private void LoadImages()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // All image paths are looked-up names under the application's base directory.
            this.Icon = BitmapFrame.Create(new Uri(System.IO.Path.Combine(baseDir, StringLookup.Get(149))));
            SetMenuIcon(this.recentFilesMenuItem, System.IO.Path.Combine(baseDir, StringLookup.Get(3935)));
            SetMenuIcon(this.optionsMenuItem, System.IO.Path.Combine(baseDir, StringLookup.Get(3970)));
            SetMenuIcon(this.contentsMenuItem, System.IO.Path.Combine(baseDir, StringLookup.Get(4005)));
            SetMenuIcon(this.helpMenuItem, System.IO.Path.Combine(baseDir, StringLookup.Get(4042)));
            this.openFileIcon.Source = new BitmapImage(new Uri(System.IO.Path.Combine(baseDir, StringLookup.Get(4073))));
            this.reportIcon.Source = new BitmapImage(new Uri(System.IO.Path.Combine(baseDir, StringLookup.Get(4114))));
            this.warningIcon.Source = new BitmapImage(new Uri(System.IO.Path.Combine(baseDir, StringLookup.Get(4155))));
            this.errorIcon.Source = new BitmapImage(new Uri(System.IO.Path.Combine(baseDir, StringLookup.Get(4200))));
        }

        private void SetMenuIcon(MenuItem item, string imagePath)
        {
            try
            {
                // Each menu icon becomes a 16 by 16 image with a shared style from the application
                // resources; a failure here is rethrown and, because LoadImages runs in the
                // constructor outside any try, it ends window construction.
                item.Icon = new Image();
                ((Image)item.Icon).Source = new BitmapImage(new Uri(imagePath));
                ((Image)item.Icon).Width = 16;
                ((Image)item.Icon).Height = 16;
                ((Image)item.Icon).Style = (Style)Application.Current.Resources[StringLookup.Get(4239)];
            }
            catch (Exception e)
            {
                throw new Exception(string.Concat(StringLookup.Get(4270), e.Message));
            }
        }

        /// <summary>
        /// Evaluate the command line and run unattended if requested
        /// </summary>
        private void ProcessCommandLine(List<string> args)
        {
            // autorun and batch both mark an unattended run; batchAllowed must be set by its own
            // token before batch is accepted.
            bool autorun = false;
            bool batchAllowed = false;
            bool batch = false;
            string configFile = string.Empty;
            foreach (string arg in args)
            {
                // Each argument is compared to the looked-up tokens after ToUpper.
                string option = arg.ToUpper();
                if (option == StringLookup.Get(1118))
                {
                    continue;
                }
                if (option == StringLookup.Get(4339))
                {
                    autorun = true;
                    _autoScan = false;
                    continue;
                }
                if (option == StringLookup.Get(4348))
                {
                    batchAllowed = true;
                    continue;
                }
                // Argument order matters: the batch token is accepted only if the allowing token
                // came earlier, so [allow, batch] works and [batch, allow] throws.
                if (option == StringLookup.Get(4361))
                {
                    if (batchAllowed)
                    {
                        batch = true;
                        _autoScan = false;
                        continue;
                    }
                    throw new Exception(StringLookup.Get(4379));
                }
                if (option == StringLookup.Get(4368))
                {
                    // The debug token also switches on verbose tracing.
                    this._debug = true;
                    TraceBuffer.VerboseEnabled = this._debug;
                    continue;
                }
                // Any other argument is classified by its extension; GetLineType throws when there
                // is no extension marker or when a recognized file does not exist.
                switch (GetLineType(arg))
                {
                    // Both path kinds become the configuration file; when several are given, the
                    // last one wins.
                    case LineType.Path:
                        configFile = GetFullPath(arg);
                        break;
                    case LineType.RelativePath:
                        configFile = GetFullPath(arg);
                        break;
                    case LineType.Option:
                        // Files of the Option kind are set as the VCX file without moving to the
                        // next page.
                        OpenVcx(GetFullPath(arg), false);
                        break;
                    case LineType.Unknown:
                        // An unrecognized extension always throws; the message differs by whether
                        // batch mode had already been set.
                        if (batch)
                        {
                            throw new Exception(StringLookup.Get(4462));
                        }
                        throw new Exception(StringLookup.Get(4529));
                }
            }
            if (batch || autorun)
            {
                // Unattended runs stop raising a message box per log entry.
                Logger.EntryAdded -= new ProgressReportHandler(LogEventToEventList);
                if (configFile == string.Empty)
                {
                    // An unattended run needs a configuration file; without one the constructor's
                    // catch handles the exception.
                    throw new Exception(StringLookup.Get(4610));
                }
                _configLoader.LoadFile(configFile);
                // Configures the domain with the current debug flag and auto-scan, which is false
                // by this point.
                _domain.Configure(_debug, _autoScan);
                // With a configuration loaded, the nodes are applied and the wizard jumps straight
                // to Finish without running ValidateStep for the steps in between.
                if (_domain.Configuration != null)
                {
                    ApplyConfiguration();
                    GoToStep(WizardStep.Finish);
                }
            }
        }

        private string GetFullPath(string path)
        {
            // A path that does not contain the looked-up string is treated as relative and
            // prefixed with the current directory and that same string; for example "a.cfg"
            // becomes the current directory, the string, then "a.cfg". A path that contains it is
            // returned unchanged.
            int index = path.IndexOf(StringLookup.Get(4677));
            if (index == -1)
            {
                string currentDirectory = System.IO.Directory.GetCurrentDirectory();
                path = string.Concat(currentDirectory, StringLookup.Get(4677), path);
                return path;
            }
            return path;
        }

        private LineType GetLineType(string line)
        {
            LineType type = LineType.Unknown;
            // The extension is the text after the last occurrence of the looked-up marker; an
            // argument without the marker throws.
            int index = line.LastIndexOf(StringLookup.Get(2485));
            if (index == -1)
            {
                throw new Exception(StringLookup.Get(4680));
            }
            // Skips one character past the marker position.
            string extension = line.Substring(index + 1);
            if (extension.ToUpper() == StringLookup.Get(4731))
            {
                type = LineType.Path;
            }
            else if (extension.ToUpper() == StringLookup.Get(4738))
            {
                type = LineType.Option;
            }
            else if (extension.ToUpper() == StringLookup.Get(4745))
            {
                type = LineType.RelativePath;
            }
            else
            {
                // Arguments with an unrecognized extension return Unknown without any check that
                // the file exists.
                return type;
            }
            // The raw argument is checked, so a relative path is resolved against the current
            // directory.
            if (!System.IO.File.Exists(line))
            {
                throw new Exception(StringLookup.Get(4752));
            }
            return type;
        }

        private void ApplyConfiguration()
        {
            List<ConfigNode> nodes = new List<ConfigNode>();
            // The loader's settings are applied to the configuration first; the nodes are then
            // copied into a new list, so SetNodes receives a list separate from
            // Configuration.Nodes.
            _configLoader.Apply(_domain.Configuration);
            nodes.AddRange(_domain.Configuration.Nodes);
            _domain.SetNodes(nodes);
        }

        private void GoToStep(WizardStep step)
        {
            // Unlike GoToNextPage, this sets the step directly with no validation.
            _currentPage = step;
            ConfigurePage(_views[_currentPage] as UIElement);
            UpdateButtons();
        }

        private MessageBoxResult ConfirmClose()
        {
            MessageBoxResult result;
            string text = StringLookup.Get(4831);
            string caption = StringLookup.Get(4954);
            MessageBoxButton buttons = MessageBoxButton.YesNo;
            MessageBoxImage image = MessageBoxImage.Warning;
            // No is the default button, so pressing Enter keeps the window open.
            MessageBoxResult defaultResult = MessageBoxResult.No;
            result = MessageBox.Show(Application.Current.MainWindow, text, caption, buttons, image, defaultResult);
            return result;
        }

        private void SaveAndShutdown()
        {
            try
            {
                // The recent-files list is saved before the domain shuts down; both are in one
                // try, so an exception while saving skips the domain shutdown, and any failure is
                // only logged while closing goes on.
                _tdm.SaveAndClose();
                _domain.Shutdown();
            }
            catch (Exception e)
            {
                Logger.Record(new LogEntry(string.Concat(TraceBuffer.FindValue(StringLookup.Get(4979)), TraceBuffer.FindValue(e.Message)), LogEntry.EventType.Error));
            }
        }

        private void GoToNextPage()
        {
            // When validation fails, the wizard stays on the current page. This method is also
            // raised by the port and progress pages' Completed events, so those pages can move the
            // wizard on themselves.
            if (ValidateStep())
            {
                AdvanceStep();
                ConfigurePage(_views[_currentPage] as UIElement);
                UpdateButtons();
            }
        }

        private void AdvanceStep()
        {
            switch (_currentPage)
            {
                case WizardStep.Start:
                    _currentPage = WizardStep.Configure;
                    return;
                case WizardStep.Configure:
                    _currentPage = WizardStep.Confirm;
                    return;
                case WizardStep.Confirm:
                    _currentPage = WizardStep.Finish;
                    return;
                // From Finish the wizard wraps to Start after resetting the domain; since Next is
                // disabled on Finish, this path is reached through the progress page's Completed
                // event.
                case WizardStep.Finish:
                    _domain.Reset();
                    _currentPage = WizardStep.Start;
                    return;
                default:
                    throw new Exception(StringLookup.Get(4998));
            }
        }

        private bool ValidateStep()
        {
            switch (_currentPage)
            {
                case WizardStep.Start:
                    // The first page's path is opened by the domain; false keeps the user on
                    // Start.
                    return _domain.OpenVcx(_vcxPage.VcxPath);
                case WizardStep.Configure:
                    // The port page's ComPort is stored as the interface and its BaudRate as the
                    // channel before the domain is configured.
                    _domain.Settings.Interface = _portPage.ComPort;
                    _domain.Settings.Channel = _portPage.BaudRate;
                    return _domain.Configure(_debug, _autoScan);
                case WizardStep.Confirm:
                    // With no node selection, a warning is logged and the wizard stays on Confirm.
                    if (_confirmPage.SelectedNodes != null)
                    {
                        _domain.SetNodes(_confirmPage.SelectedNodes);
                        return true;
                    }
                    Logger.Record(new LogEntry(TraceBuffer.FindValue(StringLookup.Get(5053)), LogEntry.EventType.Warning));
                    return false;
                case WizardStep.Finish:
                    // The domain's summary is written to the first page's result label just before
                    // the wizard wraps back to it.
                    _vcxPage.ResultLabel.Content = _domain.Summary;
                    return true;
                default:
                    throw new Exception(StringLookup.Get(5072));
            }
        }

        private void BuildViews()
        {
            // One view per WizardStep; the same page objects are reused for the life of the
            // window.
            _views = new Hashtable();
            _views.Add(WizardStep.Start, _vcxPage);
            _views.Add(WizardStep.Configure, _portPage);
            _views.Add(WizardStep.Confirm, _confirmPage);
            _views.Add(WizardStep.Finish, _progressPage);
        }

        /// <summary>
        /// Enable the navigation buttons for the current page
        /// </summary>
        public void UpdateButtons()
        {
            switch (_currentPage)
            {
                case WizardStep.Start:
                    if (_vcxPage != null)
                    {
                        // On the first page, Next follows the page's validity and takes focus when
                        // enabled; Back is never enabled there.
                        nextButton.IsEnabled = _vcxPage.IsValid;
                        if (nextButton.IsEnabled)
                        {
                            nextButton.Focus();
                        }
                    }
                    else
                    {
                        nextButton.IsEnabled = false;
                    }
                    backButton.IsEnabled = false;
                    return;
                case WizardStep.Configure:
                    nextButton.IsEnabled = true;
                    backButton.IsEnabled = true;
                    return;
                case WizardStep.Confirm:
                    nextButton.IsEnabled = true;
                    backButton.IsEnabled = true;
                    return;
                case WizardStep.Finish:
                    // Both buttons are disabled on Finish; the wizard leaves it through the
                    // progress page's Completed event, a file drop, or the Back path used by
                    // drops.
                    nextButton.IsEnabled = false;
                    backButton.IsEnabled = false;
                    return;
                default:
                    throw new Exception(StringLookup.Get(5175));
            }
        }

        private void StartStatusTimer()
        {
            this._timer = new DispatcherTimer();
            // Two seconds; a DispatcherTimer ticks on the UI thread, so the tick handler can
            // update controls directly.
            this._timer.Interval = new TimeSpan(0, 0, 0, 2, 0);
            this._timer.Tick += new System.EventHandler(statusUpdateTimer_Tick);
            this._timer.Start();
        }

        private void CreatePages()
        {
            // Only the first page starts visible and it becomes the current child; the others are
            // added hidden.
            this._vcxPage = new VcxPathPanel();
            this._vcxPage.Visibility = Visibility.Visible;
            this.pagesGrid.Children.Add(this._vcxPage);
            this._child = this._vcxPage;
            this._portPage = new PortSettingsControl(this._domain);
            this._portPage.Visibility = Visibility.Hidden;
            this.pagesGrid.Children.Add(this._portPage);
            this._confirmPage = new ConfirmPanel(this._domain);
            this._confirmPage.Visibility = Visibility.Hidden;
            this.pagesGrid.Children.Add(this._confirmPage);
            this._progressPage = new ProgressPage(this._domain);
            this._progressPage.Visibility = Visibility.Hidden;
            this.pagesGrid.Children.Add(this._progressPage);
        }

        /// <summary>
        /// Show the given page and take over its status message
        /// </summary>
        private void ConfigurePage(UIElement page)
        {
            _child = page;
            // Every page is hidden first and then only the one matching the argument is shown; a
            // page not in the grid leaves all pages hidden and the status unchanged.
            foreach (UIElement element in this.pagesGrid.Children)
            {
                element.Visibility = Visibility.Hidden;
            }
            foreach (UIElement element in this.pagesGrid.Children)
            {
                if (element == page)
                {
                    element.Visibility = Visibility.Visible;
                    ReadStatusMessage(element);
                }
            }
        }

        /// <summary>
        /// Each page type has its own StatusMessage; the element is tested against each of the four
        /// page types.
        /// </summary>
        private void ReadStatusMessage(UIElement element)
        {
            if (element is VcxPathPanel)
            {
                _status = ((VcxPathPanel)element).StatusMessage;
            }
            if (element is ConfirmPanel)
            {
                _status = ((ConfirmPanel)element).StatusMessage;
            }
            if (element is PortSettingsControl)
            {
                _status = ((PortSettingsControl)element).StatusMessage;
            }
            if (element is ProgressPage)
            {
                _status = ((ProgressPage)element).StatusMessage;
            }
        }

        private void HookPageEvents()
        {
            // Both pages can request the next step without a button press; each completion runs
            // the same validation as Next.
            _progressPage.Completed += new CompletionCallback(GoToNextPage);
            _portPage.Completed += new CompletionCallback(GoToNextPage);
        }

        /// <summary>
        /// Show the status message of the current page
        /// </summary>
        private void UpdateStatusMessage()
        {
            // Re-reading the visible page's message each tick means a value set through
            // StatusMessage lasts only until the next tick while a page is shown.
            foreach (UIElement element in this.pagesGrid.Children)
            {
                if (element == _child)
                {
                    ReadStatusMessage(element);
                }
            }
            this.statusMessageText.Text = _status;
        }

        /// <summary>
        /// Show the number of logged errors, warnings and infos
        /// </summary>
        private void UpdateEventCounters()
        {
            // Counts come from the logger and are refreshed by the two-second timer.
            this.errorCountText.Text = Logger.ErrorCount.ToString();
            this.warningCountText.Text = Logger.WarningCount.ToString();
            this.infoCountText.Text = Logger.MessageCount.ToString();
        }
        #endregion

        public void LoadVcx(string filename)
        {
            try
            {
                // Opens the file and moves to the next page; any failure is rethrown with a
                // looked-up prefix added to its message.
                OpenVcx(filename, true);
            }
            catch (Exception e)
            {
                throw new Exception(string.Concat(StringLookup.Get(5264), e.Message));
            }
        }

        public void TriggerError(string filename)
        {
            try
            {
                throw new Exception();
            }
            catch (Exception e)
            {
                throw new Exception(string.Concat(StringLookup.Get(5315), e.Message));
            }
        }

        public DomainContext Domain
        {
            get { return _domain; }
        }

        public string StatusMessage
        {
            set { _status = value; }
        }

        public bool Shutdown
        {
            get { return _shutdown; }
            set { _shutdown = value; }
        }

        public string Outputfile
        {
            get { return _outputFile; }
            set { _outputFile = value; }
        }

        public bool Debug
        {
            get { return _debug; }
        }

        // The run's options as the configuration file loader names them
        bool IRuntimeOptions.Verbose
        {
            // Verbose reports the same debug flag as the public Debug property.
            get { return Debug; }
        }

        DomainContext IRuntimeOptions.Workspace
        {
            get { return Domain; }
        }

        string IRuntimeOptions.OutputPath
        {
            get { return Outputfile; }
            set { Outputfile = value; }
        }

        /// <summary>
        /// AutoStart reads and writes the same _shutdown field as Shutdown, so a value the loader
        /// sets here is seen through the public property.
        /// </summary>
        bool IRuntimeOptions.AutoStart
        {
            get { return Shutdown; }
            set { Shutdown = value; }
        }

        public bool AutoScan
        {
            get
            {
                // A command-line unattended run forces false; otherwise the general option
                // decides.
                if (!_autoScan)
                {
                    return false;
                }
                return AppStartup.CurrentOptions.GeneralOptions.AutoScan;
            }
        }

        public bool AutoClose
        {
            // Read from the current options each time, so changes made in the options window take
            // effect at once.
            get { return AppStartup.CurrentOptions.GeneralOptions.AutoClose; }
        }

        public string VCXFileName
        {
            set
            {
                // The path is set on the first page and read back from it; an empty result clears
                // the label.
                _vcxPage.VcxPath = value;
                if (string.IsNullOrEmpty(_vcxPage.VcxPath))
                {
                    this.vcxFileLabel.Text = string.Empty;
                    return;
                }
                // The label shows a looked-up caption, a looked-up joining string and the path.
                this.vcxFileLabel.Text = string.Concat(AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(5372)), StringLookup.Get(3626), _vcxPage.VcxPath);
            }
        }

        public TargetDevice Target
        {
            set
            {
                // The label is rebuilt from the current path each time, with a line break after it
                // when a path exists.
                if (string.IsNullOrEmpty(_vcxPage.VcxPath))
                {
                    this.vcxFileLabel.Text = string.Empty;
                }
                else
                {
                    this.vcxFileLabel.Text = string.Concat(AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(5372)), StringLookup.Get(3626), _vcxPage.VcxPath, Environment.NewLine);
                }
                // For a device, lines follow for drive name, drive type, serial number and
                // connection type.
                if (value != null)
                {
                    this.vcxFileLabel.Text = string.Concat(this.vcxFileLabel.Text, AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(5409)));
                    this.vcxFileLabel.Text = string.Concat(this.vcxFileLabel.Text, Environment.NewLine);
                    this.vcxFileLabel.Text = string.Concat(this.vcxFileLabel.Text, AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(5446)), StringLookup.Get(3626), value.DriveName);
                    this.vcxFileLabel.Text = string.Concat(this.vcxFileLabel.Text, StringLookup.Get(5483));
                    this.vcxFileLabel.Text = string.Concat(this.vcxFileLabel.Text, AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(5488)), StringLookup.Get(3626), value.DriveType);
                    this.vcxFileLabel.Text = string.Concat(this.vcxFileLabel.Text, StringLookup.Get(5483));
                    this.vcxFileLabel.Text = string.Concat(this.vcxFileLabel.Text, AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(5525)), StringLookup.Get(3626), value.SerialNumber);
                    this.vcxFileLabel.Text = string.Concat(this.vcxFileLabel.Text, StringLookup.Get(5483));
                    this.vcxFileLabel.Text = string.Concat(this.vcxFileLabel.Text, AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(5562)), StringLookup.Get(3626), value.Connection.Type.ToString());
                    // Unknown connections add no detail lines; Ethernet adds its port and Ethernet
                    // port, and Serial adds its port and device.
                    if (value.Connection.Type != Connection.ConnectionType.Unknown)
                    {
                        this.vcxFileLabel.Text = string.Concat(this.vcxFileLabel.Text, StringLookup.Get(5483));
                        switch (value.Connection.Type)
                        {
                            case Connection.ConnectionType.Ethernet:
                                this.vcxFileLabel.Text = string.Concat(this.vcxFileLabel.Text, AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(5599)), StringLookup.Get(3626), value.Connection.Port);
                                this.vcxFileLabel.Text = string.Concat(this.vcxFileLabel.Text, StringLookup.Get(5483));
                                this.vcxFileLabel.Text = string.Concat(this.vcxFileLabel.Text, AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(5636)), StringLookup.Get(3626), value.Connection.EthernetPort);
                                break;
                            case Connection.ConnectionType.Serial:
                                this.vcxFileLabel.Text = string.Concat(this.vcxFileLabel.Text, AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(5673)), StringLookup.Get(3626), value.Connection.Port);
                                this.vcxFileLabel.Text = string.Concat(this.vcxFileLabel.Text, StringLookup.Get(5483));
                                this.vcxFileLabel.Text = string.Concat(this.vcxFileLabel.Text, AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(5710)), StringLookup.Get(3626), value.Connection.Device);
                                break;
                        }
                    }
                    // The label is made visible only when a device is given; a null value leaves
                    // its visibility unchanged.
                    this.vcxFileLabel.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// How a command-line argument is classified by its extension: Path and RelativePath both
        /// select the configuration file, and Option opens a VCX file.
        /// </summary>
        private enum LineType
        {
            Path = 0,
            Option = 1,
            RelativePath = 2,
            Unknown = 3,
        }

        private delegate void ProgressCallback();

        /// <summary>
        /// The values must stay consecutive, because BackButton_Click steps back by subtracting 1,
        /// and Start must stay 0 so an unset step means the first page.
        /// </summary>
        private enum WizardStep
        {
            Start = 0,
            Configure = 1,
            Confirm = 2,
            Finish = 3,
        }

        private delegate void StepChangedHandler();
    }
}
