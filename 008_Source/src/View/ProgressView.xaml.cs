/*
 * Shows the progress of a transfer run by a DomainContext, polling it on a DispatcherTimer that
 * starts each time the control becomes visible. Each tick copies the controller's sizes and folder
 * and file progress into three progress bars, their labels, a status message and the main window's
 * title. An optional ramp counter can hold back those updates for a number of ticks until the
 * transfer has started. When the controller stops running, the tick stops the timer, writes the
 * output log, sets the exit code, calls Finish and then closes the main window, shows a dialog or
 * raises Completed.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace App
{
    /// <summary>
    /// Interaction logic for ProgressView.xaml
    /// </summary>
    public partial class ProgressPage : UserControl
    {
        #region Events

        /// <summary>
        /// Raised from the timer tick after the run has ended, unless the main window was closed
        /// first; with no subscriber nothing happens.
        /// </summary>
        public event CompletionCallback Completed;

        #endregion

        #region Private Members
        /// <summary>
        /// Set in the constructor, replaced by LocalizeTexts, on every tick that passes the ramp
        /// check, and again at the end of the run; StatusMessage raises no change notification, so
        /// readers must poll it.
        /// </summary>
        private System.String _statusMessage;
        private DomainContext _controller;
        /// <summary>
        /// A new timer is created by StartStatusTimer each time the control becomes visible.
        /// </summary>
        private DispatcherTimer statusUpdateTimer;

        /// <summary>
        /// Ramp state: while active and the transfer has not started, each tick adds
        /// _positiveIncrementalFactor to _virtualIncreaseValue and returns early until the sum
        /// reaches _totalDataSize; for example, starting at 0 with a factor of 5 and a total of
        /// 100, the first 19 ticks return early and the 20th proceeds.
        /// </summary>
        private bool _isVirtualIncreaseActive;
        private UInt32 _virtualIncreaseValue;
        private UInt32 _totalDataSize;
        /// <summary>
        /// Also used as the milliseconds part of the timer interval in StartStatusTimer, so it sets
        /// both the ramp step and the tick spacing.
        /// </summary>
        private UInt16 _positiveIncrementalFactor;
        /// <summary>
        /// Holds the main window title captured in the constructor; it is appended to the progress
        /// title on each tick, restored when the run ends and passed to Logger.Write.
        /// </summary>
        private String _copiedFilePathName;

        /// <summary>
        /// SetProgressBarMode treats Overall and File alike.
        /// </summary>
        private enum ProgressBarGroup
        {
            Overall,
            File,
            Folder
        }

        /// <summary>
        /// Compared as integers with lookup values in SetProgressBarMode.
        /// </summary>
        private enum ProgressBarMode
        {
            Idle,
            Active,
            Done
        }
        #endregion

        #region Constructor

        /// <summary>
        /// InitializeComponent must run before LocalizeTexts, which writes to the named label
        /// elements; the title is read before any tick changes it, and the cast throws if the main
        /// window is not a MainWindow2.
        /// </summary>
        public ProgressPage(DomainContext controller)
        {
            _statusMessage = StringLookup.Get(3439);
            _isVirtualIncreaseActive = ValueLookup.GetInt32(704) != 0;
            _totalDataSize = (UInt32)ValueLookup.GetInt32(708);
            _positiveIncrementalFactor = (UInt16)ValueLookup.GetInt32(712);
            _copiedFilePathName = string.Empty;
            this.InitializeComponent();

            LocalizeTexts();
            _copiedFilePathName = ((MainWindow2)Application.Current.MainWindow).Title;
            _controller = controller;
        }

        /// <summary>
        /// Each text is a key from StringLookup resolved through GetTextById; calling this again
        /// also resets the status message to its first text.
        /// </summary>
        public void LocalizeTexts()
        {
            _statusMessage = AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(2835));
            this.overallLabel.Text = AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(2872));
            this.fileLabel.Text = AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(2909));
            this.folderLabel.Text = AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(2946));
        }

        #endregion

        #region Properties

        public string StatusMessage
        {
            get { return _statusMessage; }
        }

        /// <summary>
        /// These three wrappers only forward to the Is...Connecting methods below.
        /// </summary>
        private bool OverallProgressBarConnecting
        {
            get { return IsOverallBarConnecting(); }
        }

        private bool FileProgressBarConnecting
        {
            get { return IsFileBarConnecting(); }
        }

        private bool FolderProgressBarConnecting
        {
            get { return IsFolderBarConnecting(); }
        }

        #endregion

        #region Callback Functions

        /// <summary>
        /// Fires on both showing and hiding, but only showing starts a timer and resets the bars;
        /// the timer's ticks run on the same dispatcher after this handler returns, so the bars are
        /// reset before the first tick.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                StartStatusTimer();
                InitializeProgressBars();
            }
        }

        /// <summary>
        /// This function is called when the timer ticks, so it can be
        /// used to refresh UI components periodically.
        /// </summary>
        private void statusUpdateTimer_Tick(object sender, EventArgs e)
        {
            // While the main window reports Shutdown, the folder and file bars and labels get
            // their visibility from lookup values on every tick.
            if (((MainWindow2)Application.Current.MainWindow).Shutdown)
            {
                this.folderBar.Visibility = (Visibility)ValueLookup.GetInt32(528);
                this.folderLabel.Visibility = (Visibility)ValueLookup.GetInt32(532);
                this.fileBar.Visibility = (Visibility)ValueLookup.GetInt32(536);
                this.fileLabel.Visibility = (Visibility)ValueLookup.GetInt32(540);
            }

            // Ramp check: an early return skips all updates below, including the end-of-run
            // handling.
            if (!_controller.HasTransferStarted && _isVirtualIncreaseActive)
            {
                _virtualIncreaseValue += _positiveIncrementalFactor;
                if (_virtualIncreaseValue < _totalDataSize)
                {
                    return;
                }
            }
            // Once the ramp has been passed or the transfer has started, the flag is reloaded from
            // a lookup value, which decides whether later ticks ramp again.
            _isVirtualIncreaseActive = ValueLookup.GetInt32(544) != 0;

            // The double-to-UInt32 cast truncates toward zero; with a scale of 10, 250 of 1000
            // gives 2 (2.5 truncated).
            UInt32 currentData = (UInt32)((double)_controller.CurrentDataSize / (double)_controller.TargetDataSize
                                    * ValueLookup.GetDouble(548));
            // Values above one lookup bound are replaced by another lookup value.
            if (currentData > (UInt32)ValueLookup.GetInt32(556))
            {
                currentData = (UInt32)ValueLookup.GetInt32(560);
            }

            // The same text feeds both the status message and the window title.
            string dataText = currentData + StringLookup.Get(2983) + AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(2988));
            _statusMessage = AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(3025))
                             + StringLookup.Get(3062)
                             + _controller.TargetName
                             + StringLookup.Get(3067)
                             + dataText;
            ((MainWindow2)Application.Current.MainWindow).Title = dataText + StringLookup.Get(3072) + _copiedFilePathName;

            // For each bar the label is refreshed on every tick; bar limits and value are copied
            // from the controller only in the branch where the connecting check is false.
            this.overallLabel.Text = _controller.OverallStatusText;
            if (OverallProgressBarConnecting)
            {
                SetProgressBarMode((ProgressBarMode)ValueLookup.GetInt32(588), (ProgressBarGroup)ValueLookup.GetInt32(592));
            }
            else
            {
                SetProgressBarMode((ProgressBarMode)ValueLookup.GetInt32(596), (ProgressBarGroup)ValueLookup.GetInt32(600));
                this.overallBar.Maximum = _controller.TargetDataSize;
                this.overallBar.Value = _controller.CurrentDataSize;
            }

            this.folderLabel.Text = _controller.Progress.FolderText;
            if (FileProgressBarConnecting)
            {
                SetProgressBarMode((ProgressBarMode)ValueLookup.GetInt32(604), (ProgressBarGroup)ValueLookup.GetInt32(608));
            }
            else
            {
                SetProgressBarMode((ProgressBarMode)ValueLookup.GetInt32(612), (ProgressBarGroup)ValueLookup.GetInt32(616));
                this.folderBar.Maximum = _controller.Progress.FolderMaximum;
                this.folderBar.Value = _controller.Progress.FolderValue;
            }

            this.fileLabel.Text = _controller.Progress.FileText;
            if (FolderProgressBarConnecting)
            {
                SetProgressBarMode((ProgressBarMode)ValueLookup.GetInt32(620), (ProgressBarGroup)ValueLookup.GetInt32(624));
            }
            else
            {
                SetProgressBarMode((ProgressBarMode)ValueLookup.GetInt32(628), (ProgressBarGroup)ValueLookup.GetInt32(632));
                this.fileBar.Maximum = _controller.Progress.FileMaximum;
                this.fileBar.Value = _controller.Progress.FileValue;
            }

            // End of run: the timer is stopped first so this block runs once per timer.
            if (!_controller.IsRunning)
            {
                statusUpdateTimer.Stop();
                MainWindow2 mainWindow = (MainWindow2)Application.Current.MainWindow;
                mainWindow.Title = _copiedFilePathName;

                String message;
                String caption;
                MessageBoxImage icon;
                MessageBoxButton buttons;

                // Log writing is attempted only when an output file is set, and any exception is
                // traced and swallowed so the rest of the end-of-run steps still happen.
                if (mainWindow.Outputfile != string.Empty)
                {
                    try
                    {
                        Logger.Write(ValueLookup.GetInt32(640) != 0,
                                           ValueLookup.GetInt32(644) != 0,
                                           ValueLookup.GetInt32(648) != 0,
                                           mainWindow.Outputfile,
                                           _copiedFilePathName);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(StringLookup.Get(3079) + ex.Message);
                    }
                }

                // On failure the dialog message is the failure text followed by a newline and the
                // controller's error message.
                if (!_controller.Succeeded)
                {
                    AppStartup.ExitCode = ValueLookup.GetInt32(652);
                    _statusMessage = AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(3132));
                    message = AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(3132)) + Environment.NewLine + _controller.ErrorMessage;
                    Logger.Dispatch(new LogEntry(StringLookup.Get(3169), (LogEntry.EventType)ValueLookup.GetInt32(656)));
                    caption = AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(3212));
                    icon = (MessageBoxImage)ValueLookup.GetInt32(660);
                    buttons = (MessageBoxButton)ValueLookup.GetInt32(664);
                }
                else
                {
                    // On success all three bars are filled to their maximum whatever the last
                    // polled values were.
                    this.overallBar.Value = this.overallBar.Maximum;
                    this.fileBar.Value = this.fileBar.Maximum;
                    this.folderBar.Value = this.folderBar.Maximum;
                    AppStartup.ExitCode = ValueLookup.GetInt32(668);
                    _statusMessage = message = AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(3249));
                    Logger.Dispatch(new LogEntry(StringLookup.Get(3286), (LogEntry.EventType)ValueLookup.GetInt32(672)));
                    caption = AppStartup.BootstrapperInstance.GetTextById(StringLookup.Get(3339));
                    icon = (MessageBoxImage)ValueLookup.GetInt32(676);
                    buttons = (MessageBoxButton)ValueLookup.GetInt32(680);
                }

                // Finish is called in both outcomes and before any window close, dialog or
                // Completed event.
                _controller.Finish();

                // Exit order: Shutdown closes the window whatever the outcome, AutoClose closes it
                // only after success, and otherwise the dialog's result decides between closing
                // and raising Completed.
                if (mainWindow.Shutdown)
                {
                    mainWindow.Close();
                    return;
                }
                if (_controller.Succeeded && mainWindow.AutoClose)
                {
                    mainWindow.Close();
                    return;
                }

                // The result is compared as an integer with a lookup value; any other result falls
                // through to Completed.
                MessageBoxResult result = new MessageDialog(Application.Current.MainWindow, message, caption, buttons, icon).Show();
                if ((int)result == ValueLookup.GetInt32(684))
                {
                    mainWindow.Close();
                    return;
                }

                if (Completed != null)
                {
                    Completed();
                }
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Resets the ramp flag and counter before building the interval from four lookup values
        /// plus _positiveIncrementalFactor as milliseconds, then attaches the tick handler and
        /// starts the timer.
        /// </summary>
        private void StartStatusTimer()
        {
            _isVirtualIncreaseActive = ValueLookup.GetInt32(348) != 0;
            _virtualIncreaseValue = (UInt32)ValueLookup.GetInt32(352);
            statusUpdateTimer = new DispatcherTimer();
            statusUpdateTimer.Interval = new TimeSpan(ValueLookup.GetInt32(356),
                                                      ValueLookup.GetInt32(360),
                                                      ValueLookup.GetInt32(364),
                                                      ValueLookup.GetInt32(368),
                                                      (int)_positiveIncrementalFactor);
            statusUpdateTimer.Tick += new EventHandler(statusUpdateTimer_Tick);
            statusUpdateTimer.Start();
        }

        /// <summary>
        /// Only folderBar and fileBar are changed here, only their IsIndeterminate flag is set, and
        /// a mode matching neither lookup value leaves both bars unchanged; overallBar is never
        /// touched.
        /// </summary>
        private void SetProgressBarMode(ProgressBarMode mode, ProgressBarGroup group)
        {
            switch (group)
            {
                case ProgressBarGroup.Overall:
                case ProgressBarGroup.File:
                    if ((int)mode == ValueLookup.GetInt32(372))
                    {
                        this.folderBar.IsIndeterminate = ValueLookup.GetInt32(376) != 0;
                    }
                    else if ((int)mode == ValueLookup.GetInt32(380))
                    {
                        this.fileBar.IsIndeterminate = ValueLookup.GetInt32(384) != 0;
                    }
                    break;
                case ProgressBarGroup.Folder:
                    if ((int)mode == ValueLookup.GetInt32(388))
                    {
                        this.folderBar.IsIndeterminate = ValueLookup.GetInt32(392) != 0;
                    }
                    else if ((int)mode == ValueLookup.GetInt32(396))
                    {
                        this.fileBar.IsIndeterminate = ValueLookup.GetInt32(400) != 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Depends only on a lookup value, never on controller state.
        /// </summary>
        private bool IsOverallBarConnecting()
        {
            return ValueLookup.GetInt32(404) != 0;
        }

        /// <summary>
        /// True or false comes from lookup values; the other branch is taken only when the folder
        /// maximum and value exactly equal two lookup doubles and the folder is busy.
        /// </summary>
        private bool IsFileBarConnecting()
        {
            if (_controller.Progress.FolderMaximum == ValueLookup.GetDouble(408)
                && _controller.Progress.FolderValue == ValueLookup.GetDouble(416)
                && _controller.Progress.FolderBusy)
            {
                return ValueLookup.GetInt32(424) != 0;
            }
            return ValueLookup.GetInt32(428) != 0;
        }

        /// <summary>
        /// Same pattern as IsFileBarConnecting, but tests the file maximum, file value and
        /// FileBusy.
        /// </summary>
        private bool IsFolderBarConnecting()
        {
            if (_controller.Progress.FileMaximum == ValueLookup.GetDouble(432)
                && _controller.Progress.FileValue == ValueLookup.GetDouble(440)
                && _controller.Progress.FileBusy)
            {
                return ValueLookup.GetInt32(448) != 0;
            }
            return ValueLookup.GetInt32(452) != 0;
        }

        /// <summary>
        /// Sets Maximum, Minimum and Value for each bar from lookup doubles; it runs each time the
        /// control becomes visible, so a second showing starts from these values again.
        /// </summary>
        private void InitializeProgressBars()
        {
            this.overallBar.Maximum = ValueLookup.GetDouble(456);
            this.overallBar.Minimum = ValueLookup.GetDouble(464);
            this.overallBar.Value = ValueLookup.GetDouble(472);
            this.fileBar.Maximum = ValueLookup.GetDouble(480);
            this.fileBar.Minimum = ValueLookup.GetDouble(488);
            this.fileBar.Value = ValueLookup.GetDouble(496);
            this.folderBar.Maximum = ValueLookup.GetDouble(504);
            this.folderBar.Minimum = ValueLookup.GetDouble(512);
            this.folderBar.Value = ValueLookup.GetDouble(520);
        }

        #endregion

    }
}
