/*
 * Implements a WPF dialog that scans serial ports and attached adapters for devices, lists what it
 * finds in a grid, and lets the user pick entries to hand back to the caller. The constructor
 * reads timings and default texts, and can create a port scanner whose DeviceFound results are
 * queued in m_pendingResults. It also starts a monitor thread that runs for the life of the
 * window. StartScan, called on load or by the Scan button, closes earlier connections and runs
 * RunScan on a background thread, which either flags an adapter refresh or drives the port
 * scanner. The monitor thread opens the adapters, turns queued port results into connections,
 * polls each unlisted connection for a device record and posts rows to the UI thread through
 * ReplaceEntry. A DispatcherTimer animates the title until a configured time has passed, and
 * btnSelect_Click removes the chosen connections from m_connections so that CloseConnections
 * leaves them open for the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using DeviceScan;

namespace App.Markers
{
    /// <summary>
    /// Interaction logic for the device scan window.
    /// </summary>
    public partial class ScanWindow : Window
    {
        #region Constructors...

        /// <summary>
        /// Initializes a new instance of the ScanWindow class.
        /// </summary>
        /// <param name="enableSeleciton">
        /// Indicates whether the dialog enables selecting found devices.
        /// </param>
        /// <param name="deviceIdentifications">List of ports to scan.</param>
        /// <param name="deviceIdentificationsList">Identifications of the known devices.</param>
        /// <param name="visibleColumns">Columns to show.</param>
        /// <param name="deviceIdentificationsProvider">
        /// An XML data provider providing the dialog texts. This
        /// parameter is optional.
        /// </param>
        /// <param name="scanPorts">If set to true, the given ports are scanned.</param>
        /// <param name="scanAdapters">If set to true, the attached adapters are scanned.</param>
        public ScanWindow(bool enableSeleciton, IList<string> deviceIdentifications,
            List<DeviceIdentification> deviceIdentificationsList, VisibleColumns visibleColumns, 
            XmlDataProvider deviceIdentificationsProvider, bool scanPorts, bool scanAdapters)
        {
            // The shared collections are created before the scanner and the monitor thread,
            // because the DeviceFound handler and MonitorDevices use m_pendingResults,
            // m_connections and m_unavailablePorts as soon as they run.
            this.targetList = new ObservableCollection<DriveEntry>();
            this.m_unavailablePorts = new List<string>();
            this.m_connections = new List<DeviceConnection>();
            this.m_SelectedList = new List<DriveEntry>();
            this.m_pendingResults = new List<ColumnInfo>();
            // m_timerInterval is both the timer period in milliseconds and the step added per
            // tick, so m_PingwaitToDie is counted in the same unit. With an interval of 500 and a
            // wait of 5000, the final title appears on the tenth tick. m_statusTimeout is compared
            // with a connection's ElapsedSeconds in MonitorDevices.
            this.m_PingwaitToDie = PayloadReader.ReadInt32( 600 );
            this.m_statusTimeout = PayloadReader.ReadInt32( 604 );
            this.m_timerInterval = PayloadReader.ReadInt32( 608 );
            // These are the default texts. SetDataSource may overwrite most of them with texts
            // from the XML provider.
            this.m_msgTitle = StringTable.ReadString( 2201 );
            this.m_msgNoDevices = StringTable.ReadString( 2224 );
            this.m_msgScanInfo = StringTable.ReadString( 2257 );
            this.m_msgScanFinished = StringTable.ReadString( 2298 );
            this.m_msgScanning = StringTable.ReadString( 2327 );
            this.m_msgConnecting = StringTable.ReadString( 2388 );
            this.m_msgCloseError = StringTable.ReadString( 2411 );
            this.m_msgUnavailablePorts = StringTable.ReadString( 2474 );
            this.m_bootDeviceName = StringTable.ReadString( 2489 );
            this.m_bootDeviceInfo = StringTable.ReadString( 2520 );
            this.m_scanPorts = scanPorts;
            this.m_scanAdapters = scanAdapters;
            this.m_deviceIdentificationsList = deviceIdentificationsList;

            // A port scanner exists only when port scanning is requested and identifications are
            // given. Otherwise scanner stays null, and RunScan, MonitorDevices and Window_Closed
            // check for that before using it.
            if ( scanPorts )
            {
                if ( deviceIdentifications != null )
                {
                    // Both scanner kinds are used only through DeviceScanner, so the Initialize
                    // call and the DeviceFound subscription below are the same for either choice.
                    if ( !UseBootModeScanner() )
                    {
                        this.scanner = new StandardScanner();
                    }
                    else
                    {
                        this.scanner = new BootModeScanner();
                    }
                    this.scanner.Initialize( deviceIdentifications );
                    // The handler only queues each result. MonitorDevices later turns it into a
                    // connection and a list row.
                    this.scanner.DeviceFound += new ScanFinishedHandler( OnDeviceFound );
                }
            }

            // InitializeComponent has to come first, because SetDataSource and SetVisibleColumns
            // use targetView, its columns and the buttons that it creates.
            this.InitializeComponent();

            // Headers are set before any column is removed. GetColumn resolves positions in the
            // current Columns collection, and a removal would shift those positions.
            SetDataSource( deviceIdentificationsProvider );

            SetVisibleColumns( visibleColumns );

            // Add bindings
            targetView.ItemsSource = this.targetList;

            // Add event handler to correct column width after dragged
            targetView.AddHandler( Thumb.DragDeltaEvent,
                new DragDeltaEventHandler( Thumb_DragDelta ), true );

            // Describe double click event
            targetView.AddHandler( Control.MouseDoubleClickEvent,
                new RoutedEventHandler( TargetView_DoubleClick ) );

            // Multiple selection lets btnSelect_Click return several entries; single mode limits
            // SelectedList to at most one.
            if ( enableSeleciton ) {
                this.targetView.SelectionMode = SelectionMode.Multiple;
            } else {
                this.targetView.SelectionMode = SelectionMode.Single;
            }

            // The timer is only created here. StartScan starts it and resets the elapsed count for
            // each scan.
            this.scanTimer = new DispatcherTimer();
            this.scanTimer.Interval = new System.TimeSpan( 0, 0, 0, 0, this.m_timerInterval );
            this.scanTimer.Tick += new EventHandler( m_Timer_Tick );
            // The monitor thread loops until Window_Closed aborts it. It finds nothing to do until
            // StartScan sets m_refreshAdapters or the scanner queues results.
            this.m_monitorThread = new Thread( new ThreadStart( MonitorDevices ) );
            this.m_monitorThread.Start();
        }

        /// <summary>
        /// Initializes a new instance of the ScanWindow class.
        /// </summary>
        /// <param name="style">The style to be applied to the window.</param>
        public ScanWindow( Style style, bool enableSeleciton, IList<string> deviceIdentifications,
            List<DeviceIdentification> deviceIdentificationsList, VisibleColumns visibleColumns,
            XmlDataProvider deviceIdentificationsProvider, bool scanPorts, bool scanAdapters )
            : this( enableSeleciton, deviceIdentifications, deviceIdentificationsList, visibleColumns, 
                    deviceIdentificationsProvider, scanPorts, scanAdapters )
        {
            // The chained constructor has already built the window, so the style is applied to
            // fully initialized content.
            this.Style = style;
        }

        /// <summary>
        /// Initializes a new instance of the ScanWindow class.
        /// </summary>
        /// <param name="preferredPort">The port that is listed first.</param>
        /// <param name="style">The style to be applied to the window.</param>
        public ScanWindow( string preferredPort, Style style, bool enableSeleciton, IList<string> deviceIdentifications,
            List<DeviceIdentification> deviceIdentificationsList, VisibleColumns visibleColumns,
            XmlDataProvider deviceIdentificationsProvider, bool scanPorts, bool scanAdapters )
            : this( style, enableSeleciton, deviceIdentifications, deviceIdentificationsList, visibleColumns,
                    deviceIdentificationsProvider, scanPorts, scanAdapters )
        {
            // MonitorDevices reads this when it refreshes adapters, which happens only after
            // StartScan has run. It moves this name to the front of the adapter list.
            this.m_preferredPort = preferredPort;
        }
        #endregion

        #region Public interface for client code...

        /// <summary>
        /// Event that is raised when the dialog has an exception which should be handled
        /// appropriately from the outside.
        /// </summary>
        public event ExceptionCallback ThrowExceptionEvent;
        #endregion

        #region Private Members...
        private const int CUST_COLUMN_SPACE = 20;

        /// <summary>
        /// Scanner for the given ports
        /// </summary>
        private DeviceScanner scanner;

        /// <summary>
        /// Binding list of scan results
        /// </summary>
        private ObservableCollection<DriveEntry> targetList;

        /// <summary>
        /// Ports that could not be opened
        /// </summary>
        private List<string> m_unavailablePorts;

        /// <summary>
        /// Holds every connection opened by the monitor thread. Both the UI thread and the monitor
        /// thread use it, always under a lock on the list itself. CloseConnections closes and
        /// clears it, and btnSelect_Click takes the chosen connections out of it.
        /// </summary>
        private List<DeviceConnection> m_connections;

        /// <summary>
        /// Filled by btnSelect_Click and exposed to the caller through SelectedList after the
        /// dialog closes.
        /// </summary>
        private List<DriveEntry> m_SelectedList;

        /// <summary>
        /// Results reported by the port scanner and not yet listed
        /// </summary>
        private List<ColumnInfo> m_pendingResults;

        /// <summary>
        /// Timer for scanning
        /// </summary>
        private DispatcherTimer scanTimer;

        private int m_PingwaitToDie;

        /// <summary>
        /// Compared with DeviceConnection.ElapsedSeconds to decide when a ready connection is read
        /// again.
        /// </summary>
        private int m_statusTimeout;

        /// <summary>
        /// Time elapsed since the scan started
        /// </summary>
        private int m_PingTimerCount;

        private int m_timerInterval;

        /// <summary>
        /// Optional adapter name that MonitorDevices places first, so it is opened and listed
        /// before the others.
        /// </summary>
        private string m_preferredPort;
        private string m_msgTitle;
        private string m_msgNoDevices;
        private string m_msgScanInfo;
        private string m_msgScanFinished;
        private string m_msgScanning;
        private string m_msgConnecting;
        private string m_msgCloseError;
        private string m_msgUnavailablePorts;
        private string m_bootDeviceName;
        private string m_bootDeviceInfo;

        /// <summary>
        /// Together with m_scanAdapters, this decides which scans RunScan starts and which column
        /// headers SetDataSource writes.
        /// </summary>
        private bool m_scanPorts;

        private bool m_scanAdapters;

        /// <summary>
        /// Set by StartScan on the UI thread and cleared by RunScan on the scan thread. It stops a
        /// second scan from starting while one is running.
        /// </summary>
        private bool m_scanRunning;

        private Thread m_monitorThread;

        private List<DeviceIdentification> m_deviceIdentificationsList;

        /// <summary>
        /// One-shot signal from RunScan to the monitor thread. MonitorDevices opens the adapters
        /// once and then clears it.
        /// </summary>
        private bool m_refreshAdapters;

        private bool allowSelectingDevicesInBootMode;

        #endregion

        #region Public Properties...

        /// <summary>
        /// Read by TargetView_SelectionChanged and btnSelect_Click. When true, devices reported in
        /// boot mode may be selected and returned as well.
        /// </summary>
        public bool AllowSelectingDevicesInBootMode
        {
            get { return allowSelectingDevicesInBootMode; }
            set { allowSelectingDevicesInBootMode = value; }
        }

        /// <summary>
        /// Gets the list of selected scan results
        /// </summary>
        public List<DriveEntry> SelectedList
        {
            get { return m_SelectedList; }
        }
        #endregion

        #region Private Methods...

        /// <summary>
        /// IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one. It is compared with a value
        /// from PayloadReader to choose which of two further values decides, and a nonzero value
        /// selects BootModeScanner.
        /// </summary>
        private bool UseBootModeScanner()
        {
            if ( IntPtr.Size == PayloadReader.ReadInt32( 140 ) )
            {
                return PayloadReader.ReadInt32( 144 ) != 0;
            }
            return PayloadReader.ReadInt32( 148 ) != 0;
        }

        /// <summary>
        /// The first scan starts automatically once the window is loaded, because StartScan needs
        /// the status label and the timer.
        /// </summary>
        private void Window_Loaded( object sender, RoutedEventArgs e )
        {
            StartScan();
        }

        /// <summary>
        /// Closed event, before closing the window, stop the monitoring thread at first.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event arguments</param>
        private void Window_Closed( object sender, System.EventArgs e )
        {
            // The constructor always starts the thread, so in practice it is aborted here whenever
            // the window closes.
            if ( m_monitorThread.ThreadState != ThreadState.Unstarted )
            {
                m_monitorThread.Abort();
            }
            if ( scanner != null )
            {
                scanner.Close();
            }
            // Runs after the thread and the scanner are stopped. Connections taken by
            // btnSelect_Click are no longer in the list and are not closed.
            CloseConnections();
        }

        /// <summary>
        /// Timer Tick event handler
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event arguments</param>
        private void m_Timer_Tick( object sender, System.EventArgs e )
        {
            // With an interval of 200 and a wait of 3000, the count reaches 3000 on the fifteenth
            // tick. From then on every tick sets the final title.
            this.m_PingTimerCount += this.m_timerInterval;

            if ( this.m_PingTimerCount >= this.m_PingwaitToDie )
            {
                // no device found
                if ( this.targetList.Count == 0 )
                {
                    this.Title = this.m_msgNoDevices;
                }
                else if ( this.targetList.Count == 1 )
                {
                    this.Title = this.m_msgScanFinished;
                    // With exactly one result, it is preselected. Through
                    // TargetView_SelectionChanged this enables Select if that entry may be
                    // accepted.
                    this.targetView.SelectedIndex = 0;
                }
                else
                {
                    this.Title = this.m_msgScanFinished;
                }
            }
            else if ( this.Title.EndsWith( StringTable.ReadString( 11 ) ) )
            {
                this.Title = this.m_msgScanning;
            }
            else
            {
                this.Title = this.Title + StringTable.ReadString( 18 );
            }

            // The label is rebuilt on every tick, with a separator only between port names. For
            // ports P1 and P2 it reads: message, first table text, P1, separator, P2.
            if ( this.m_unavailablePorts.Count > 0 )
            {
                this.statusLabel.Content = this.m_msgUnavailablePorts + StringTable.ReadString( 8 );
                // The lock matches the monitor thread, which fills this list while it opens
                // adapters.
                lock ( this.m_unavailablePorts )
                {
                    for ( int index = 0; index < this.m_unavailablePorts.Count; index++ )
                    {
                        this.statusLabel.Content = this.statusLabel.Content + this.m_unavailablePorts[ index ];
                        if ( index + 1 < this.m_unavailablePorts.Count )
                        {
                            this.statusLabel.Content = this.statusLabel.Content + StringTable.ReadString( 21 );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only queues the result under the list's lock. Building the connection and the row is
        /// left to MonitorDevices, which waits until the scanner is no longer busy.
        /// </summary>
        private void OnDeviceFound( ColumnInfo result )
        {
            lock ( this.m_pendingResults )
            {
                this.m_pendingResults.Add( result );
            }
        }

        /// <summary>
        /// Enables the select button when the selection may be accepted.
        /// </summary>
        private void TargetView_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            // The button starts disabled and is enabled only if some selected item may be
            // accepted. That means any item when boot-mode selection is allowed, and otherwise at
            // least one item not in boot mode. For example, one boot-mode item and one normal item
            // enable it.
            this.selectButton.IsEnabled = false;
            if ( this.targetView.SelectedItems.Count > 0 )
            {
                if ( this.AllowSelectingDevicesInBootMode )
                {
                    this.selectButton.IsEnabled = true;
                    return;
                }
                foreach ( DriveEntry item in this.targetView.SelectedItems )
                {
                    if ( !item.Connection.IsInBootMode )
                    {
                        this.selectButton.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Executes when the user drags a column header gripper.
        /// </summary>
        /// <param name="e">
        /// Event data for a dragged event while manipulating thumb.
        /// </param>
        /// <remarks>
        /// Keeps the column from getting narrower than the minimum width.
        /// </remarks>
        private void Thumb_DragDelta( object sender, DragDeltaEventArgs e )
        {
            // First get the element
            Thumb hitTarget = e.OriginalSource as Thumb;
            // A column gripper thumb sits in the template of its GridViewColumnHeader. Thumbs
            // elsewhere have no such parent and are ignored.
            GridViewColumnHeader clickedHeader = hitTarget.TemplatedParent as GridViewColumnHeader;

            // Is the hit thumb a child of the gridview header
            if ( clickedHeader == null )
            {
                return;
            }

            // If a drag makes the column narrower than a minimum read from PayloadReader, the
            // width is set to another value read from it.
            if ( clickedHeader.Column.ActualWidth < PayloadReader.ReadDouble( 196 ) )
            {
                clickedHeader.Column.Width = PayloadReader.ReadDouble( 204 );
            }
        }

        /// <summary>
        /// Executes when the user double clicks something on the target list.
        /// </summary>
        /// <param name="sender">Sender of the routed event.</param>
        /// <param name="e">Event data.</param>
        private void TargetView_DoubleClick(object sender, RoutedEventArgs e)
        {
            // Walks up the visual tree from the clicked element until it reaches targetView.
            // Double clicks on headers or on empty space never meet a ListViewItem and do nothing.
            DependencyObject source = e.OriginalSource as DependencyObject;

            if ( source != null )
            {
                for ( DependencyObject curObject = source; curObject != null && curObject != this.targetView; curObject = VisualTreeHelper.GetParent( curObject ) )
                {
                    ListViewItem item = curObject as ListViewItem;
                    if ( item != null )
                    {
                        item.IsSelected = true;
                        // Selects the clicked row and accepts the selection at once, which closes
                        // the dialog. The event arguments are not used by btnSelect_Click, so null
                        // is passed.
                        this.btnSelect_Click( this, null );
                    }
                }
            }
        }

        /// <summary>
        /// Executes when user hits Scan.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event arguments</param>
        private void btnScan_Click( object sender, RoutedEventArgs e )
        {
            // StartScan ignores the click while a scan is still running.
            StartScan();
        }

        /// <summary>
        /// Cancels and closes the scan dialog window.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event arguments</param>
        private void btnCancel_Click( object sender, RoutedEventArgs e )
        {
            this.Close();
        }

        /// <summary>
        /// Accept selection and close window
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event arguments</param>
        private void btnSelect_Click( object sender, RoutedEventArgs e )
        {
            // If the window is not loaded, the method returns without setting DialogResult or
            // closing.
            if ( !this.IsLoaded )
            {
                return;
            }

            if ( this.m_SelectedList != null )
            {
                this.m_SelectedList.Clear();
                //Copy selected devices to be returned
                foreach ( DriveEntry sc in this.targetView.SelectedItems )
                {
                    // Accepts an entry if it is not in boot mode, or if boot-mode selection is
                    // allowed. Other entries are left out without notice.
                    if ( ( sc.Connection.IsInBootMode && this.AllowSelectingDevicesInBootMode ) || !sc.Connection.IsInBootMode )
                    {
                        // The selected connection is handed over and must not be closed here
                        lock ( this.m_connections )
                        foreach ( DeviceConnection connection in this.m_connections )
                        {
                            if ( connection == sc.Connection )
                            {
                                this.m_connections.Remove( connection );
                                break;
                            }
                        }
                        this.m_SelectedList.Add( sc );
                    }
                }

                // DialogResult is true only if at least one entry was accepted. If only boot-mode
                // entries were selected while that is not allowed, the result is false.
                if ( this.m_SelectedList.Count > 0 )
                {
                    DialogResult = true;
                }
                else
                {
                    DialogResult = false;
                }
            }
            else
            {
                DialogResult = true;
            }

            // Closing raises Window_Closed, which stops the monitor thread and closes all
            // connections left in m_connections.
            this.Close();
        }

        /// <summary>
        /// Perform in case exception occures.
        /// </summary>
        /// <param name="ex">
        /// The exception the event should be propagated for.
        /// </param>
        private void OnThrowExceptionEvent( Exception ex )
        {
            // -Hand up, do no work if no one is subscribed to us...
            if ( this.ThrowExceptionEvent != null )
            {
                // Called only from CloseConnections. The subscribers run on the thread that calls
                // it.
                this.ThrowExceptionEvent( ex );
            }
        }

        /// <summary>
        /// Opens the adapters, takes over the port scan results and identifies the
        /// connected devices.
        /// </summary>
        private void MonitorDevices()
        {
            // The loop has no exit of its own and ends when Window_Closed aborts the thread. Each
            // pass opens adapters if flagged, turns finished port results into connections, polls
            // unlisted connections and then sleeps.
            while ( true )
            {
                if ( m_refreshAdapters )
                {
                    DeviceNameProvider provider = new DeviceNameProvider();
                    // The device class read from PayloadReader decides which device names the
                    // provider returns.
                    provider.DeviceClass = PayloadReader.ReadInt32( 232 );
                    List<string> names = provider.DeviceNames.ToList();
                    // The preferred name is moved to the front only if it is present. For example,
                    // [A, B, C] with C preferred becomes [C, A, B].
                    if ( !string.IsNullOrEmpty( m_preferredPort ) )
                    {
                        if ( names.Contains( m_preferredPort ) )
                        {
                            names.Remove( m_preferredPort );
                            names.Insert( 0, m_preferredPort );
                        }
                    }
                    foreach ( string name in names )
                    {
                        try
                        {
                            // Each adapter gets its own channel and a ProtocolScanner. That
                            // scanner's status events reach OnChannelStatusChanged, which either
                            // creates the Link that polling needs or marks the connection as being
                            // in boot mode.
                            DeviceConnection connection = new DeviceConnection();
                            connection.PortName = name;
                            connection.IsListed = false;
                            connection.Description = provider.GetDescription( name );
                            connection.Type = ( DeviceConnection.ConnectionType ) PayloadReader.ReadInt32( 244 );
                            DeviceNameProvider channelProvider = new DeviceNameProvider();
                            channelProvider.DeviceName = name;
                            connection.Channel = channelProvider.CreateChannel();
                            connection.Scanner = new ProtocolScanner( connection.Channel );
                            connection.Scanner.StatusChanged += new ChannelStatusHandler( OnChannelStatusChanged );
                            lock ( m_connections )
                            {
                                m_connections.Add( connection );
                            }
                        }
                        catch ( Exception ex )
                        {
                            // Only access-denied ports are recorded, and the timer then shows them
                            // in the status label. Any other failure skips that adapter without
                            // notice.
                            if ( ex is UnauthorizedAccessException )
                            {
                                m_unavailablePorts.Add( name );
                            }
                        }
                    }
                    // Cleared after a single pass, so the adapters are opened once per scan.
                    m_refreshAdapters = false;
                }

                // Queued port results are handled only while the scanner is idle, or when there is
                // no scanner at all.
                bool scannerBusy = false;
                if ( scanner != null )
                {
                    scannerBusy = scanner.IsBusy();
                }
                if ( !scannerBusy )
                {
                    // Each result is taken off the queue and opened as a serial connection with an
                    // HmiLink, so the polling step below can identify the device.
                    for ( int index = 0; index < m_pendingResults.Count; index++ )
                    {
                        ColumnInfo result = m_pendingResults[ index ];
                        lock ( m_pendingResults )
                        {
                            m_pendingResults.Remove( result );
                        }
                        try
                        {
                            lock ( m_connections )
                            {
                                // The baud rate and two more serial settings come from
                                // PayloadReader. The baud rate is also stored on the connection,
                                // as a ushort.
                                ushort baudRate = ( ushort ) PayloadReader.ReadInt32( 260 );
                                DataLinkChannel channel = new SerialLinkChannel( new SerialLinkSettings( result.PortName, ( int ) baudRate,
                                    PayloadReader.ReadInt32( 264 ), PayloadReader.ReadInt32( 268 ) ) );
                                DeviceConnection connection = new DeviceConnection();
                                connection.IsListed = false;
                                connection.PortName = result.PortName;
                                connection.BaudRate = baudRate;
                                connection.Description = result.Description;
                                connection.Type = ( DeviceConnection.ConnectionType ) PayloadReader.ReadInt32( 276 );
                                connection.Link = new HmiLink( channel );
                                m_connections.Add( connection );
                                // A placeholder row with the scanned device type and string-table
                                // name and version is posted right away, so the port shows up
                                // before it is identified. ReplaceEntry later swaps it for the
                                // identified row of the same connection.
                                DriveEntry entry = new DriveEntry( connection );
                                entry.DeviceType = result.DeviceType;
                                entry.DeviceName = StringTable.ReadString( 26 );
                                entry.Version = StringTable.ReadString( 26 );
                                // BeginInvoke moves the list change to the UI thread, because
                                // changing an ObservableCollection bound to a WPF ListView from
                                // another thread throws.
                                this.Dispatcher.BeginInvoke( ( DispatcherPriority ) PayloadReader.ReadInt32( 280 ), new ScanItemAction( ReplaceEntry ), entry );
                            }
                        }
                        catch ( Exception )
                        {
                        }
                    }
                }

                // Polling works on a copy, so reading from links does not hold the lock while the
                // UI thread adds to or clears m_connections.
                List<DeviceConnection> connections;
                lock ( m_connections )
                {
                    connections = new List<DeviceConnection>( m_connections );
                }
                for ( int index = 0; index < connections.Count; index++ )
                {
                    DeviceConnection connection = connections[ index ];
                    // Connections that are already listed are skipped. Port placeholders leave
                    // IsListed false, so they keep being polled until they are identified.
                    if ( connection.IsListed )
                    {
                        continue;
                    }
                    // Without a Link, the channel has not reported the status that creates one.
                    // Such a connection is listed only once it is flagged as being in boot mode,
                    // using the boot texts, and it is marked listed so the row is posted once.
                    if ( connection.Link == null )
                    {
                        if ( connection.IsInBootMode )
                        {
                            DriveEntry bootEntry = new DriveEntry( connection );
                            bootEntry.DeviceName = m_bootDeviceName;
                            bootEntry.Info = m_bootDeviceInfo;
                            connection.IsListed = true;
                            this.Dispatcher.BeginInvoke( ( DispatcherPriority ) PayloadReader.ReadInt32( 296 ), new ScanItemAction( ReplaceEntry ), bootEntry );
                        }
                    }
                    else
                    {
                        HmiLink link = connection.Link;
                        // A connection is polled only while its link reports the state value read
                        // from PayloadReader.
                        if ( link.GetState() == PayloadReader.ReadInt32( 300 ) )
                        {
                            DriveEntry entry = new DriveEntry( connection );
                            DeviceResponseReader reader = new DeviceResponseReader( link );
                            RecordHeader header;
                            // A record is read while the connection is not ready, or once its
                            // ElapsedSeconds exceed m_statusTimeout. Otherwise it waits for a
                            // later pass.
                            if ( !connection.IsReady || connection.ElapsedSeconds > m_statusTimeout )
                            {
                                // On a header, TryFindDevice matches the entry's formatted id and
                                // bus number against the known identifications. A match fills the
                                // row and lists it. A miss updates the status and traces the port
                                // name, and the connection is tried again on the next pass.
                                if ( reader.TryRead( out header ) )
                                {
                                    entry.Header = header;
                                    string deviceType = string.Empty;
                                    string deviceName = string.Empty;
                                    string version = string.Empty;
                                    int deviceIndex = 0;
                                    int port = 0;
                                    if ( reader.TryFindDevice( m_deviceIdentificationsList, entry.FormattedDeviceId, entry.BusNumber,
                                        out port, out deviceType, out deviceName, out version, out deviceIndex ) )
                                    {
                                        entry.DeviceType = deviceType;
                                        entry.DeviceName = deviceName;
                                        entry.DeviceIndex = deviceIndex;
                                        entry.Port = port;
                                        entry.Version = version;
                                        connection.IsListed = true;
                                        this.Dispatcher.BeginInvoke( ( DispatcherPriority ) PayloadReader.ReadInt32( 316 ), new ScanItemAction( ReplaceEntry ), entry );
                                    }
                                    else
                                    {
                                        connection.UpdateStatus();
                                        System.Diagnostics.Trace.WriteLine( StringTable.ReadString( 33 ) + connection.PortName );
                                    }
                                }
                            }
                        }
                    }
                }

                // The pause between passes is read from PayloadReader.
                Thread.Sleep( PayloadReader.ReadInt32( 324 ) );
            }
        }

        /// <summary>
        /// Raised by each adapter's ProtocolScanner. Channels not found in m_connections, for
        /// example after CloseConnections has cleared it, are ignored. One status creates the
        /// HmiLink that polling needs, and another marks the connection as being in boot mode so
        /// that polling lists it as a boot device.
        /// </summary>
        private void OnChannelStatusChanged( DataLinkChannel key, ChannelStatus status )
        {
            DeviceConnection connection;
            lock ( m_connections )
            {
                connection = m_connections.Find( c => c.Channel == key );
            }
            if ( connection == null )
            {
                return;
            }
            if ( ( int ) status == PayloadReader.ReadInt32( 328 ) )
            {
                connection.Link = new HmiLink( connection.Channel );
                return;
            }
            if ( ( int ) status == PayloadReader.ReadInt32( 332 ) )
            {
                connection.IsInBootMode = true;
            }
        }

        /// <summary>
        /// Replaces the list entry of the same connection by the given one.
        /// </summary>
        private void ReplaceEntry( DriveEntry target )
        {
            // Runs on the UI thread. At most one earlier row for the same connection is removed,
            // so each connection has one row, and the new row goes to the end. The break is needed
            // because removing during foreach would throw.
            foreach ( DriveEntry item in targetList )
            {
                if ( item.Connection == target.Connection )
                {
                    targetList.Remove( item );
                    break;
                }
            }
            targetList.Add( target );
            // The column widths are reset to their configured values after every change to the
            // list.
            ResetColumnWidths();
        }

        private void ResetColumnWidths()
        {
            // Covers twelve table slots, 340, 352 and so on up to 472. Each slot holds a column
            // position, and the width is stored 4 further on.
            for ( int tableIndex = 340; tableIndex <= 472; tableIndex += 12 )
            {
                GetColumn( tableIndex ).Width = PayloadReader.ReadDouble( tableIndex + 4 );
            }
        }

        private GridViewColumn GetColumn( int tableIndex )
        {
            // The position read from PayloadReader indexes the current Columns collection, so it
            // depends on which columns have been removed.
            return ( ( GridView ) this.targetView.View ).Columns[ PayloadReader.ReadInt32( tableIndex ) ];
        }

        private static string ReadNodeText( XmlDataProvider provider, int stringIndex )
        {
            // The XPath comes from the string table. If no node matches, SelectSingleNode returns
            // null and reading InnerText throws, which the try block in SetDataSource catches.
            return provider.Document.SelectSingleNode( StringTable.ReadString( stringIndex ) ).InnerText;
        }
        #endregion

        #region Private Help Methods

        /// <summary>
        /// Removes the columns that are not to be shown.
        /// </summary>
        /// <param name="visibleColumns">Visible columns setting.</param>
        private void SetVisibleColumns( VisibleColumns visibleColumns )
        {
            // Null keeps every column.
            if ( visibleColumns == null )
            {
                return;
            }

            GridView gridView = ( GridView ) this.targetView.View;
            // Each GetColumn call resolves its position in the collection as it stands at that
            // moment, after any earlier removal.
            if ( !visibleColumns.DeviceType )
            {
                gridView.Columns.Remove( GetColumn( 484 ) );
            }
            if ( !visibleColumns.Port )
            {
                gridView.Columns.Remove( GetColumn( 488 ) );
            }
            if ( !visibleColumns.BaudRate )
            {
                gridView.Columns.Remove( GetColumn( 492 ) );
            }
            if ( !visibleColumns.NodeID )
            {
                gridView.Columns.Remove( GetColumn( 496 ) );
            }
            if ( !visibleColumns.Config )
            {
                gridView.Columns.Remove( GetColumn( 500 ) );
            }
            if ( !visibleColumns.BootDownload )
            {
                gridView.Columns.Remove( GetColumn( 504 ) );
            }
        }

        /// <summary>
        /// Assigns the texts of the scan window.
        /// </summary>
        /// <param name="deviceIdentificationsProvider">
        /// The XML data provider holding the texts; without it, only the column headers are set.
        /// </param>
        private void SetDataSource( XmlDataProvider deviceIdentificationsProvider )
        {
            // Without a provider, the title and buttons keep their defaults. Only two headers are
            // set, and only when exactly one of the two scan kinds is enabled.
            if ( deviceIdentificationsProvider == null )
            {
                if ( !m_scanPorts && m_scanAdapters )
                {
                    GetColumn( 508 ).Header = StringTable.ReadString( 82 );
                    GetColumn( 512 ).Header = StringTable.ReadString( 91 );
                    return;
                }
                if ( m_scanPorts && !m_scanAdapters )
                {
                    GetColumn( 516 ).Header = StringTable.ReadString( 104 );
                    GetColumn( 520 ).Header = StringTable.ReadString( 109 );
                }
                return;
            }

            // The first missing node throws and ends the assignments. Texts set before it keep
            // their new values, and the rest keep the string-table defaults.
            try
            {
                this.scanButton.Content = ReadNodeText( deviceIdentificationsProvider, 116 );
                this.selectButton.Content = ReadNodeText( deviceIdentificationsProvider, 211 );
                this.cancelButton.Content = ReadNodeText( deviceIdentificationsProvider, 306 );
                this.m_msgUnavailablePorts = ReadNodeText( deviceIdentificationsProvider, 401 );
                GetColumn( 524 ).Header = ReadNodeText( deviceIdentificationsProvider, 496 );
                GetColumn( 528 ).Header = ReadNodeText( deviceIdentificationsProvider, 591 );
                GetColumn( 532 ).Header = ReadNodeText( deviceIdentificationsProvider, 686 );
                GetColumn( 536 ).Header = ReadNodeText( deviceIdentificationsProvider, 781 );
                this.m_msgTitle = ReadNodeText( deviceIdentificationsProvider, 876 );
                this.m_msgNoDevices = ReadNodeText( deviceIdentificationsProvider, 971 );
                this.m_msgScanInfo = ReadNodeText( deviceIdentificationsProvider, 1066 );
                this.m_msgScanFinished = ReadNodeText( deviceIdentificationsProvider, 1161 );
                this.m_msgScanning = ReadNodeText( deviceIdentificationsProvider, 1256 );
                this.Title = this.m_msgTitle;

                string adapterNameHeader = ReadNodeText( deviceIdentificationsProvider, 1351 );
                string portNameHeader = ReadNodeText( deviceIdentificationsProvider, 1446 );
                string adapterInfoHeader = ReadNodeText( deviceIdentificationsProvider, 1541 );
                string portInfoHeader = ReadNodeText( deviceIdentificationsProvider, 1636 );
                // The headers depend on what is scanned: port headers, adapter headers, or both
                // joined with a string-table separator. If neither scan is enabled, the headers
                // are left unchanged.
                if ( m_scanPorts && !m_scanAdapters )
                {
                    GetColumn( 540 ).Header = portNameHeader;
                    GetColumn( 544 ).Header = portInfoHeader;
                }
                else if ( !m_scanPorts && m_scanAdapters )
                {
                    GetColumn( 548 ).Header = adapterNameHeader;
                    GetColumn( 552 ).Header = adapterInfoHeader;
                }
                else if ( m_scanPorts && m_scanAdapters )
                {
                    GetColumn( 556 ).Header = adapterNameHeader + StringTable.ReadString( 1731 ) + portNameHeader;
                    GetColumn( 560 ).Header = adapterInfoHeader + StringTable.ReadString( 1731 ) + portInfoHeader;
                }

                this.m_msgConnecting = ReadNodeText( deviceIdentificationsProvider, 1738 );
                this.m_msgCloseError = ReadNodeText( deviceIdentificationsProvider, 1833 );
                // The boot-mode texts are optional. They are checked for null, so a missing node
                // keeps the default instead of ending the assignments.
                XmlNode node = deviceIdentificationsProvider.Document.SelectSingleNode( StringTable.ReadString( 1928 ) );
                if ( node != null )
                {
                    this.m_bootDeviceName = node.InnerText;
                }
                node = deviceIdentificationsProvider.Document.SelectSingleNode( StringTable.ReadString( 2023 ) );
                if ( node != null )
                {
                    this.m_bootDeviceInfo = node.InnerText;
                }
            }
            catch ( Exception )
            {
            }
        }

        /// <summary>
        /// Starts a new scan unless one is running.
        /// </summary>
        private void StartScan()
        {
            // Keeps a second click or a load event from starting another scan while RunScan is
            // still running.
            if ( m_scanRunning )
            {
                return;
            }
            this.statusLabel.Content = string.Empty;
            this.m_unavailablePorts.Clear();
            this.m_PingTimerCount = 0;
            this.scanTimer.Start();
            // Closes and clears the previous connections and rows, so each scan starts with an
            // empty list.
            CloseConnections();
            m_scanRunning = true;
            // The scan runs off the UI thread so a blocking scan does not freeze the window. As a
            // background thread, it does not keep the process alive.
            Thread scanThread = new Thread( new ThreadStart( RunScan ) );
            scanThread.IsBackground = true;
            scanThread.Start();
        }

        private void RunScan()
        {
            // Adapters are only flagged here, and the monitor thread opens them. m_scanRunning is
            // cleared once Scan returns, so a new scan may start from then on.
            m_scanRunning = true;
            if ( m_scanAdapters )
            {
                m_refreshAdapters = true;
            }
            if ( m_scanPorts && scanner != null )
            {
                // Reset comes before Scan, so each scan works on a freshly reset scanner.
                scanner.Reset();
                scanner.Scan();
            }
            m_scanRunning = false;
        }

        /// <summary>
        /// Closes all open connections and clears the result list.
        /// </summary>
        private void CloseConnections()
        {
            // Closes each connection's link and scanner. A failure is wrapped with
            // m_msgCloseError, reported through ThrowExceptionEvent, and the loop goes on with the
            // remaining connections.
            lock ( m_connections )
            {
                foreach ( DeviceConnection connection in m_connections )
                {
                    try
                    {
                        if ( connection.Link != null )
                        {
                            connection.Link.Close();
                        }
                        if ( connection.Scanner != null )
                        {
                            connection.Scanner.Close();
                        }
                    }
                    catch ( Exception ex )
                    {
                        OnThrowExceptionEvent( new Exception( m_msgCloseError, ex ) );
                    }
                }
                // The rows and the connections are cleared together under the same lock. Callers
                // are StartScan and Window_Closed, so the bound list changes on the UI thread.
                targetList.Clear();
                m_connections.Clear();
            }
        }
        #endregion

        /// <summary>
        /// Matches ReplaceEntry, so it can be passed to Dispatcher.BeginInvoke along with the
        /// entry.
        /// </summary>
        private delegate void ScanItemAction( DriveEntry target );
    }
}
