/*
 * Shows the progress of an update check, download and install in a WPF window, driven by a shared
 * `UpdateDownloader` whose `State` both the window and the updater's worker read and change. The
 * constructor loads the XAML, creates the downloader from `UpdaterApp.CurrentSettings` in the
 * checking state and starts a 150 ms timer. On each tick the window reads the state and rewrites
 * the status label, the details text and the progress bar to match. The OK button moves the state
 * forward (available to downloading, ready to installing) or closes the window. In silent mode the
 * window stays hidden until an update is offered, and it closes itself when the code is up to date
 * or has failed.
 */
namespace App.Setup
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Resources;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    /// <summary>
    /// The `IComponentConnector` implementation lets the XAML loader hand each named element and
    /// event hookup back to this class through `Connect`.
    /// </summary>
    public class SetupWindow : Window, IComponentConnector
    {
        
        #region Fields

        /// <summary>
        /// Component Update Object
        /// </summary>
        private UpdateDownloader m_component;

        /// <summary>
        /// Status Update Timer
        /// </summary>
        private DispatcherTimer m_statusUpdateTimer;

        /// <summary>
        /// OK Button
        /// </summary>
        internal Button OkButton;

        /// <summary>
        /// Cancel Button
        /// </summary>
        internal Button CancelButton;

        /// <summary>
        /// Progress Bar
        /// </summary>
        internal ProgressBar ProgressIndicator;

        /// <summary>
        /// Status Label
        /// </summary>
        internal Label StatusLabel;

        /// <summary>
        /// Details Text Box
        /// </summary>
        internal TextBox DetailsTextBox;

        /// <summary>
        /// Used to Prevent Executing InitalizeComponents More than Once
        /// </summary>
        private bool _contentLoaded;

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SetupWindow"/> class.
        /// </summary>
        public SetupWindow()
        {
            // This must run before anything else, because loading the XAML calls `Connect`, which
            // fills the control fields that the timer tick later writes to.
            InitializeComponent();

            // Create the downloader for the current settings and start by checking for an update
            m_component = new UpdateDownloader(UpdaterApp.CurrentSettings);
            // Starting in `CheckingForUpdate` makes the first tick show the vendor, name, brand
            // and version details with an indeterminate bar.
            m_component.State = SlotKind.CheckingForUpdate;

            // create a progress update timer
            m_statusUpdateTimer = new DispatcherTimer();
            // The timer is created on the window's thread, so `Tick` runs on that dispatcher and
            // can touch controls directly; every 150 ms the display is rebuilt from the current
            // state.
            m_statusUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, 150);
            m_statusUpdateTimer.Tick += m_statusUpdateTimer_Tick;
            m_statusUpdateTimer.Start();

            // if silent, hide
            if (UpdaterApp.CurrentSettings.silent)
            {
                // The window stays hidden until the tick sees `UpdateAvailable` and makes it
                // visible so the user can confirm.
                Visibility = Visibility.Hidden;
            }

            // Vendor, name, version and the current `WindowState` are passed as format arguments 0
            // to 3, and which of them appear depends on the `SR.CommandLine` format string.
            Title = string.Format(SR.CommandLine, new object[] { UpdaterApp.CurrentSettings.Vendor, UpdaterApp.CurrentSettings.Name, UpdaterApp.CurrentSettings.Version, this.WindowState });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Both controls are overwritten on every tick, so a state that leaves `details` empty also
        /// clears the text box.
        /// </summary>
        private void UpdateTextBoxText(string message, string details)
        {
            StatusLabel.Content = message;
            DetailsTextBox.Text = details;
        }

        /// <summary>
        /// The window_ loaded.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Start Primary Thread
            UpdaterApp.Checker.StartPrimaryThread();
        }

        /// <summary>
        /// The btn ok_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The meaning of OK depends on the state; in `CheckingForUpdate`, `Downloading` and
            // `Installing` the click does nothing.
            switch (m_component.State)
            {
                case SlotKind.UpdateAvailable:
                    m_component.State = SlotKind.Downloading;
                    break;

                case SlotKind.UpToDate:
                case SlotKind.Finished:
                case SlotKind.Failed:
                    Close();
                    break;

                case SlotKind.ReadyToInstall:
                    m_component.State = SlotKind.Installing;
                    break;
            }
        }

        /// <summary>
        /// The btn cancel_ click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Close Main Form
            Close();
        }

        /// <summary>
        /// The refresh form.
        /// </summary>
        private void m_statusUpdateTimer_Tick(object sender, EventArgs e)
        {
            // The null check guards the tick, although the constructor assigns the downloader
            // before starting the timer.
            if (m_component != null)
            {
                // Both strings start empty so that a state setting only the message, or none at
                // all, blanks out any stale text from the previous state.
                string details = string.Empty;
                string message = string.Empty;
                switch (m_component.State)
                {
                    case SlotKind.CheckingForUpdate:
                        message = UpdaterApp.Checker.GetString(SR.GetUpdateInfo);

                        // Each line is built as a localized label, the separator, a settings value
                        // and a newline, and later lines append to the same string.
                        details = string.Concat(UpdaterApp.Checker.GetString(SR.VendorLabel), SR.LabelSeparator, UpdaterApp.CurrentSettings.Vendor, Environment.NewLine);
                        details = string.Concat(details, UpdaterApp.Checker.GetString(SR.NameLabel), SR.LabelSeparator, UpdaterApp.CurrentSettings.Name, Environment.NewLine);
                        details = string.Concat(details, UpdaterApp.Checker.GetString(SR.BrandLabel), SR.LabelSeparator, UpdaterApp.CurrentSettings.BrandID, Environment.NewLine);
                        details = string.Concat(details, UpdaterApp.Checker.GetString(SR.VersionLabel), SR.LabelSeparator, UpdaterApp.CurrentSettings.Version, Environment.NewLine);
                        details = string.Concat(details, Environment.NewLine);

                        ProgressIndicator.Visibility = Visibility.Visible;
                        ProgressIndicator.IsIndeterminate = true;
                        break;

                    case SlotKind.UpdateAvailable:
                        // A silent run must show itself here, because the download only starts
                        // after the user presses OK.
                        if (UpdaterApp.CurrentSettings.silent)
                        {
                            Visibility = Visibility.Visible;
                        }

                        // Without update information the message and details stay empty, and only
                        // the progress bar is hidden.
                        if (m_component.AvailableUpdate != null)
                        {
                            message = UpdaterApp.Checker.GetString(SR.UpdateMessage);
                            details = string.Concat(m_component.AvailableUpdate.Changes, Environment.NewLine);
                            details = string.Concat(details, UpdaterApp.Checker.GetString(SR.VersionLabel), SR.LabelSeparator, m_component.AvailableUpdate.Version, Environment.NewLine);

                            // The byte count is converted to megabytes, so 5,242,880 bytes
                            // displays as 5.00 with the `TwoDecimal` format.
                            double sizeInMegabytes = m_component.AvailableUpdate.GetUpdateSize() / 1024.0 / 1024.0;
                            details = string.Concat(details, UpdaterApp.Checker.GetString(SR.SizeLabel), SR.LabelSeparator, sizeInMegabytes.ToString(SR.TwoDecimal), SR.Megabyte, Environment.NewLine);
                            details = string.Concat(details, UpdaterApp.Checker.GetString(SR.UpdatePrompt));
                        }

                        ProgressIndicator.Visibility = Visibility.Hidden;
                        break;

                    case SlotKind.UpToDate:
                        // In silent mode an up-to-date result closes the window without ever
                        // showing it.
                        if (UpdaterApp.CurrentSettings.silent)
                        {
                            Close();
                        }

                        message = string.Concat(UpdaterApp.Checker.GetString(SR.UpToDate), Environment.NewLine);

                        ProgressIndicator.Visibility = Visibility.Hidden;
                        break;

                    case SlotKind.Downloading:
                        if (m_component.AvailableUpdate != null)
                        {
                            message = UpdaterApp.Checker.GetString(SR.Downloading);
                            details = string.Concat(m_component.AvailableUpdate.Changes, Environment.NewLine);
                            details = string.Concat(details, UpdaterApp.Checker.GetString(SR.VersionLabel), SR.LabelSeparator, m_component.AvailableUpdate.Version, Environment.NewLine);

                            // Downloaded megabytes are the total size scaled by the
                            // `BytesDownloaded`/`TotalBytes` ratio, so a 10 MB update at ratio
                            // 0.25 shows 2.50 of 10.00.
                            double downloadedMegabytes = m_component.AvailableUpdate.GetUpdateSize() / 1024.0 / 1024.0 * (m_component.BytesDownloaded / m_component.TotalBytes);
                            double totalMegabytes = m_component.AvailableUpdate.GetUpdateSize() / 1024.0 / 1024.0;
                            details = string.Concat(details, UpdaterApp.Checker.GetString(SR.ProgressLabel), SR.LabelSeparator, downloadedMegabytes.ToString(SR.TwoDecimal), SR.Of, totalMegabytes.ToString(SR.TwoDecimal), SR.Megabyte, Environment.NewLine);
                        }

                        ProgressIndicator.Visibility = Visibility.Visible;
                        // The bar is determinate here, and its value and range come from the
                        // assignments after the switch.
                        ProgressIndicator.IsIndeterminate = false;
                        break;

                    // This state leaves the progress bar's visibility as the `Downloading` state
                    // set it.
                    case SlotKind.ReadyToInstall:
                        message = UpdaterApp.Checker.GetString(SR.DownloadComplete);
                        details = string.Concat(UpdaterApp.Checker.GetString(SR.ReadyToInstallDetails), Environment.NewLine);
                        details = string.Concat(details, UpdaterApp.Checker.GetString(SR.InstallPrompt));
                        break;

                    case SlotKind.Installing:
                        message = string.Concat(UpdaterApp.Checker.GetString(SR.Installing), Environment.NewLine);

                        ProgressIndicator.Visibility = Visibility.Visible;
                        ProgressIndicator.IsIndeterminate = true;
                        break;

                    // `Finished` closes the window whether or not the run is silent, with no final
                    // message.
                    case SlotKind.Finished:
                        Close();
                        break;

                    case SlotKind.Failed:
                        // A silent run closes on failure without showing the error. An interactive
                        // run keeps the window open until OK or Cancel is pressed.
                        if (UpdaterApp.CurrentSettings.silent)
                        {
                            Close();
                        }

                        message = UpdaterApp.Checker.GetString(SR.ErrorMessage);
                        // The details box shows the downloader's own error text instead of a
                        // localized string.
                        details = m_component.ErrorMessage;

                        ProgressIndicator.Visibility = Visibility.Hidden;
                        break;
                }

                // set the progress bar values
                ProgressIndicator.Value = m_component.BytesDownloaded;
                // The value, minimum and maximum are copied on every tick for every state. The bar
                // only looks meaningful while it is determinate during `Downloading`.
                ProgressIndicator.Minimum = m_component.ProgressStart;
                ProgressIndicator.Maximum = m_component.TotalBytes;

                // update box
                UpdateTextBoxText(message, details);
            }
        }

        #endregion

        #region InitializeComponent()

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("SetupWindow.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        #endregion InitializeComponent()

        #region void IComponentConnector.Connect(int connectionId, object target)

        /// <summary>
        /// void IComponentConnector.Connect(int connectionId, object target)
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            // Connection ids follow the element order in `SetupWindow.xaml`: 1 is the window
            // itself, and 2 to 6 are the buttons, bar, label and text box. Reordering the XAML
            // without updating these cases would bind the wrong objects.
            switch (connectionId)
            {
                case 1:
                    ((SetupWindow)(target)).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
                    return;
                case 2:
                    this.OkButton = ((System.Windows.Controls.Button)(target));
                    // The OK and Cancel handlers are attached here rather than in code, so they
                    // exist only after the XAML load has run.
                    this.OkButton.Click += new System.Windows.RoutedEventHandler(this.btnOK_Click);
                    return;
                case 3:
                    this.CancelButton = ((System.Windows.Controls.Button)(target));
                    this.CancelButton.Click += new System.Windows.RoutedEventHandler(this.btnCancel_Click);
                    return;
                case 4:
                    this.ProgressIndicator = ((System.Windows.Controls.ProgressBar)(target));
                    return;
                case 5:
                    this.StatusLabel = ((System.Windows.Controls.Label)(target));
                    return;
                case 6:
                    this.DetailsTextBox = ((System.Windows.Controls.TextBox)(target));
                    return;
                default:
                    // An unknown id marks the content as loaded, so a later `InitializeComponent`
                    // call returns without loading again.
                    this._contentLoaded = true;
                    return;
            }
        }

        #endregion void IComponentConnector.Connect(int connectionId, object target)
    }
}
