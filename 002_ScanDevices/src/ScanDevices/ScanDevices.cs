/*
 * Implements a WPF dialog that discovers devices on serial ports and over Ethernet, lists the
 * identified ones and returns the user's selection. Scan runs on load and from the scan button. It
 * closes existing links, then a short-lived thread asks the configurator client for an Ethernet
 * scan and flags serial ports for setup. A long-running scanner thread, alive until the window
 * closes, turns those ports and the Ethernet targets the client reports into Connection objects.
 * It identifies each unopened one with IdentificationChecker and hands matches to the UI thread
 * through Dispatcher.BeginInvoke. A DispatcherTimer animates the title and lists ports that were
 * in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using ConfigClient;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Markup;
using System.Threading;
using System.Runtime.InteropServices;
using HMI;
using EMI;
using CommUtils;
using TcpIp;
using System.Windows.Threading;
using Serial;
using CommInterfaces;

//namespace
namespace DeviceScan
{
    //Delegates
	public delegate void ThrowExceptionDelegate(Exception exception);

	//Start of DeviceScan class
	public partial class DeviceScanView : Window
	{
		
        //Events
		public event ThrowExceptionDelegate ThrowExceptionEvent;

        #region Member Variables
        /// <summary>
        /// Rows bound to TargetView; changed only on the UI thread, by AddToList and CloseHMIs.
        /// </summary>
        ObservableCollection<TargetDevice> m_targetList = new ObservableCollection<TargetDevice>();
        private const Int32 COLUMN_MIN_WIDTH = 20;
        private IConfiguratorClient m_client;
        private DispatcherTimer m_Timer;
        /// <summary>
        /// Milliseconds since the last Scan. It grows by m_timerTickInMs per tick and is compared
        /// with m_timeout.
        /// </summary>
        private int m_timerValue = 0;
        /// <summary>
        /// Serial port names that threw UnauthorizedAccessException during setup. The scanner
        /// thread writes them, the timer shows them and Scan clears them.
        /// </summary>
        private List<String> m_reserved = new List<string>();
		
		//connections member variables
		private bool m_scanEthernet = false;
		private bool m_scanSerial = false;
		/// <summary>
		/// Links created by the scanner thread and read or removed from the UI thread; each access
		/// locks on this list.
		/// </summary>
		private List<Connection> m_Connections = new List<Connection>();
		/// <summary>
		/// Set by ScanSystem to make the scanner thread enumerate serial ports on its next pass;
		/// the scanner clears it afterwards.
		/// </summary>
		private bool m_initSerials = false;

		//scanner variables
		private bool m_scanning = false;
		/// <summary>
		/// Started in the constructor and looping until Window_Closed sets m_closed.
		/// </summary>
		private Thread m_scannerThread;
		/// <summary>
		/// Volatile, so the scanner thread sees the UI thread's write instead of a cached value.
		/// </summary>
		private volatile bool m_closed = false;

        //selection
        private List<TargetDevice> m_SelectedList = new List<TargetDevice>();

        //ethernet targets
        private List<TargetConfiguration> m_ethernetTargets = new List<TargetConfiguration>();

        //language titles
        private int m_timeout = 30000;
        /// <summary>
        /// Seconds a link waits before its identification is retried after its device type was not
        /// found in the list.
        /// </summary>
        private int m_devicePollInterVal = 5;
        /// <summary>
        /// Timer period in ms; with m_timeout at 30000, the result title appears on the 100th tick.
        /// </summary>
        private int m_timerTickInMs = 300;
        private String m_title0 = "Device scan";
        private String m_title1 = "No devices found";
        private String m_title2 = "Connecting to device";
        private String m_title3 = "Select devices";
        private String m_title4 = "Searching for connected drives";
		private String m_serial = "Serial Port";
        private String m_failedHMIcloseMessage = "Failed to close HMI connection.";
        private String m_inUse = "In Use:";

		//devices
		private List<DeviceIdentification> m_deviceList;
		#endregion


		#region Constructors
		/// <summary>
		/// The scan flags are assigned first because SetLanguage reads them. SetLanguage and
		/// SetColumns need the controls that InitializeComponent builds. The scanner thread starts
		/// last and finds nothing to do until Scan feeds it work.
		/// </summary>
		public DeviceScanView(Boolean multiSelection, IList<String> BrandIDList, List<DeviceIdentification> deviceList, VisibleColumns columns, XmlDataProvider LanguageProvider, bool scanEthernet, bool scanSerial)
		{
			//connection members
			m_scanEthernet = scanEthernet;
			m_scanSerial = scanSerial;
			
			//device list

			m_deviceList = deviceList;
			
			//ethernet connection stuff
			if(scanEthernet && BrandIDList != null) {
				// The client class is picked by process bitness, as described at Is64bit. Without
				// Ethernet scanning or a BrandIDList, m_client stays null, and every later use
				// checks for that.
				if( Is64bit() ) m_client = new ConfiguratorClientWrapp64(); else	m_client = new ConfiguratorClientWrapper();
				m_client.SetMessageFilters(BrandIDList);
				m_client.ScanRequestEvent += new ScanRequestEventHandler(m_client_ScanRequestEvent);
			}
			
			//init window and set languages
			InitializeComponent();
			SetLanguage(LanguageProvider);
			SetColumns(columns);
			
			//EVENT HANDLERS

			TargetView.ItemsSource = m_targetList;
			// handledEventsToo is true, so column-resize drags arrive even after the header has
			// marked them handled.
			TargetView.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
			TargetView.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(TargetView_DoubleClick));
			
			if (multiSelection)
				TargetView.SelectionMode = SelectionMode.Multiple;
			else
				TargetView.SelectionMode = SelectionMode.Single;

			m_Timer = new DispatcherTimer();
			m_Timer.Interval = new TimeSpan(0, 0, 0, 0, m_timerTickInMs);
			m_Timer.Tick += new EventHandler(m_Timer_Tick);
			// A foreground thread: it ends only when Window_Closed sets m_closed.
			m_scannerThread = new Thread(new ThreadStart(ScannerTread));
			m_scannerThread.Start();
			
		}

		/// <summary>
		/// check if application is 64 bit. 32bit app running on 64bit is not allowed to access genuaw.dll
		/// </summary>
		private bool Is64bit() {
			// IntPtr is 8 bytes only in a 64-bit process, whatever the OS is.
			if (IntPtr.Size == 8) return true;
			return false;
		}

		/// <summary>
		/// Builds the window through the main constructor, then replaces its style.
		/// </summary>
		public DeviceScanView(Style windowStyle, Boolean multiSelection, IList<String> BrandIDList, List<DeviceIdentification> deviceList, VisibleColumns columns, XmlDataProvider LanguageProvider, bool scanEthernet, bool scanSerial)
            : this(multiSelection, BrandIDList, deviceList, columns, LanguageProvider, scanEthernet, scanSerial)
		{
            //Use our own style
            this.Style = windowStyle;
		}
		#endregion

		#region Eventhandlers

		/// <summary>
		/// starts scanning when the window is loaded
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			Scan();
		}

		/// <summary>
		/// catches time out and changes title
		/// </summary>
		private void m_Timer_Tick(object sender, EventArgs e) {
			
			m_timerValue += m_timerTickInMs;
			// Once the timeout passes, the title shows a result message. The timer keeps running,
			// so the in-use label is still refreshed.
			if (m_timerValue >= m_timeout)
			{
				if (m_targetList.Count == 0) Title = m_title1;
				else Title = m_title3;
			}
			else
			{
				// Adds one dot per tick and resets to the base text after three. The first cycle
				// goes from "Device scan" to "Device scan..." and then switches to m_title4
				// without dots.
				if (Title.Contains("...")) Title = m_title4; else Title += ".";
			}
			
			// The label is rebuilt from scratch each tick, for example "In Use: COM1, COM3".
			if(m_reserved.Count > 0) {
				lblInUse.Content = m_inUse + " ";
				lock (m_reserved)
				{
					for (int i = 0; i < m_reserved.Count; i++)
					{
						lblInUse.Content += m_reserved[i];
						// A separator is added only between names, never after the last one.
						if (i+1 < m_reserved.Count)
							lblInUse.Content += ", ";
					}
				}
			}

		}

		/// <summary>
		/// Adds drive to list when drive is scanned with genuaw.dll
		/// </summary>
		void m_client_ScanRequestEvent(TargetConfiguration target)
		{
			// Locked because the scanner thread removes entries from this list.
			lock(m_ethernetTargets){
            m_ethernetTargets.Add(target);
			}
		}

        /// <summary>
        /// enables OK button if selection exists
        /// </summary>
        private void TargetView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (TargetView.SelectedItems.Count > 0)
                btnSelect.IsEnabled = true;
            else
                btnSelect.IsEnabled = false;
        }

        /// <summary>
        /// when column is dragged to thin or thick restricts the resizing 
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb _thumb = e.OriginalSource as Thumb;
            if (null == _thumb)
            {
                return;
            }

            GridViewColumnHeader header = _thumb.TemplatedParent as GridViewColumnHeader;
            if (null == header)
            {
                return;
            }

            // Snaps a column back to 20 px once a drag makes it narrower than that.
            if (header.Column.ActualWidth < COLUMN_MIN_WIDTH)
            {
                header.Column.Width = COLUMN_MIN_WIDTH;
            }
        }

		/// <summary>
		/// On double click select drive, close form and return item selected
		/// </summary>
		private void TargetView_DoubleClick(object sender, RoutedEventArgs e)
		{
			DependencyObject originalSource = e.OriginalSource as DependencyObject;
			if (originalSource != null)
			{
				// Walks up from the clicked element toward TargetView. A double-click on a header
				// or on empty space finds no ListViewItem and does nothing.
				for (DependencyObject depObj = originalSource; depObj != null && depObj != TargetView; depObj = VisualTreeHelper.GetParent(depObj))
				{
					ListViewItem lvitem = depObj as ListViewItem;
					if (lvitem != null) {
						lvitem.IsSelected = true;
						// The null arguments are unused by btnSelect_Click, which collects the
						// selection, sets DialogResult and closes.
						btnSelect_Click(this, null);
					}
				}
			}
		}

        /// <summary>
        /// reload
        /// </summary>
        private void btnScan_Click(object sender, RoutedEventArgs e)
        {
            Scan();
		}

        /// <summary>
        /// cancel
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
				Close();
		}

        /// <summary>
        /// selection if selectable listitems exist
        /// </summary>
        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Returns early until the window has loaded.
            if (!this.IsLoaded) return;
            if (m_SelectedList != null)
            {
                m_SelectedList.Clear();
                foreach (TargetDevice target in TargetView.SelectedItems)
                {
                    // Selected links are taken out of m_Connections so that CloseHMIs, run when
                    // the window closes, leaves them open for the caller to use through
                    // SelectedList.
                    lock (m_Connections)
                    {
                        for (int i = 0; i < m_Connections.Count; i++)
                        {
                            if (m_Connections[i] == target.Connection) { m_Connections.RemoveAt(i);  break; }
                        }
                    }

                    //saving the selection
                    m_SelectedList.Add(
                         target
                     );
                }
                // DialogResult is true only when at least one item was selected.
                if (m_SelectedList.Count > 0) this.DialogResult = true; else this.DialogResult = false;
            }
            else
                this.DialogResult = false;

             Close();
        }

		/// <summary>
		/// close all connections when windows is closing
		/// </summary>
		private void Window_Closed(object sender, EventArgs e) {
			m_closed = true; // ends the scanner thread (Thread.Abort is not supported on .NET)
			if (m_client != null) m_client.Close();
			// Closes every link still in m_Connections, which no longer includes any the user
			// selected.
			CloseHMIs();
			
		}
        #endregion

        #region Private Methods

        /// <summary>
		/// throw exception on hmi state
		/// </summary>
        private void ThrowException(Exception exception)
        {
            // Without a subscriber, the exception is dropped.
            if (ThrowExceptionEvent != null) ThrowExceptionEvent(exception);
        }

        #region scanner thread

     
        /// <summary>
        /// scanner thread finds devices
        /// </summary>
        private void ScannerTread() {

            // Each pass sets up serial links if requested, turns pending Ethernet targets into
            // links, then tries to identify every unopened link, sleeping 10 ms between passes.
            while (!m_closed)
            {
                if (m_initSerials)
                {
                    //initialize serial connections
                    SerialPortSettings settings = new SerialPortSettings();
                    // Every serial link is created at 9600 baud.
                    settings.BaudRate = 9600;
                    foreach (String serialPort in settings.SerialPortNames)
                    {

                        // An UnauthorizedAccessException from any step adds the port to m_reserved
                        // for the in-use label; other exceptions just skip the port.
                        try
                        {
                            Connection connection = new Connection();
                            connection.Port = serialPort;
                            connection.Opened = false;
                            connection.Device = settings.GetSerialPortFriendlyName(serialPort);
                            connection.Type = Connection.ConnectionType.Serial;

                            SerialPortSettings sSetting = new SerialPortSettings();
                            sSetting.PortName = serialPort;
                            sSetting.BaudRate = settings.BaudRate;
                            HMIMain hmi = new HMIMain(new SerialComm(sSetting));
                            connection.HMIConnection = hmi;

                            lock (m_Connections)
                            {
                                m_Connections.Add(connection);
                            }
                        }
                        catch (Exception ex)
                        {
                            if (ex is UnauthorizedAccessException)
                            {
                                m_reserved.Add(serialPort);
                            }
                        }
                    }
                    // Cleared after one pass, so ports are enumerated only once per Scan.
                    m_initSerials = false;
                }

                //initialize ethernet connections
                bool ProfiInterface_busy = false;
                // Pending Ethernet targets wait while the configurator client is still scanning.
                if (m_client != null) ProfiInterface_busy = m_client.ISScanning();

                if (!ProfiInterface_busy)
                {
                    // Each target is removed as it is taken and i is stepped back, so the loop
                    // keeps reading index 0 until the list is empty.
                    for (int i = 0; i < m_ethernetTargets.Count; i++)
                    {
                        TargetConfiguration target = m_ethernetTargets[i];
                        lock (m_ethernetTargets)
                        {
                            m_ethernetTargets.Remove(target);
                            i--;
                        }
                        try
                        {
                            lock (m_Connections)
                            {
                                // Every Ethernet link uses this same fixed TCP port.
                                ushort port = 0xFF65; // ethernet port

                                IDataLinkLayer ethernetLayer = new TCPComm(new TCPCommSettings(target.IP, port, 512, 2));
                                Connection connection = new Connection();
                                connection.Opened = false;
                                connection.Port = target.IP;
                                connection.EthernetPort = port;
                                connection.Device = target.MAC;
                                connection.Type = Connection.ConnectionType.Ethernet;
                                connection.HMIConnection = new HMIMain(ethernetLayer);
                                m_Connections.Add(connection);
                            }
                        }
                        catch (Exception) { }
                    }
                }

                //scan connections
                List<Connection> connections;
                lock (m_Connections)
                {
                    // Copying under the lock lets the slow identification calls below run without
                    // holding it, so selecting or closing on the UI thread is not blocked.
                    connections = new List<Connection>(m_Connections);
                }
                for (int i = 0; i < connections.Count; i++)
                {
                    Connection Connection = connections[i];
                    if (Connection.Opened) continue; //device already in list, skip

                    HMIMain connection = Connection.HMIConnection;

                    // Only links whose HMI reports mode 1 are identified; others are tried again
                    // on later passes.
                    if (connection.GetMode() == 1)
                    {
                        TargetDevice deviceConnetion = new TargetDevice(Connection);
                        IdentificationChecker Checker = new IdentificationChecker(connection);
                        IdentificationStructure Identification = new IdentificationStructure();

                        // After a failed type lookup, a link is skipped until more than 5 seconds
                        // have passed. If tagged at t=0, it is next tried on the first pass after
                        // t=5 s.
                        if (Connection.NeedsWaitTime && Connection.TimeFromLastScanInSec <= m_devicePollInterVal)
                        {
                            //needs delay
                            continue;
                        }


                        // A failed identification read is retried on the next pass without any
                        // delay.
                        if (!Checker.CheckIdentification(out Identification))
                            continue;

                        deviceConnetion.DriveIdentity = Identification;

						String driveName = string.Empty;
						String driveType = string.Empty;
						String brand = string.Empty;
						int deviceType = 0;


                        if (!Checker.GetDriveInfo(m_deviceList, deviceConnetion.MCode, deviceConnetion.DeviceType, out driveName, out driveType, out brand, out deviceType))
                        {
                            // Starts the back-off checked above, since a device not in the list
                            // will not match until the list changes.
                            Connection.TagScanTime();
                            System.Console.WriteLine("Device type not found.. " + Connection.Port);
                            continue;
                        }

                        deviceConnetion.DriveName = driveName;
                        deviceConnetion.DriveType = driveType;
						deviceConnetion.DriveModelType = deviceType;
						deviceConnetion.Brand = brand;
						// Marked opened before the UI add is queued, so later passes skip this
						// link even if AddToList has not run yet.
						Connection.Opened = true;
						
						//add connection to device list
						this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new AddToListType(AddToList), deviceConnetion);
                    }
                }
                Thread.Sleep(10);
            }
        }

		private delegate void AddToListType(TargetDevice target);
		
		/// <summary>
		/// Runs on the UI thread; a device whose Connection is already listed is ignored, so the
		/// same link never appears twice.
		/// </summary>
		private void AddToList(TargetDevice target) {
			foreach (TargetDevice device in m_targetList) {
				if (device.Connection == target.Connection) return;
			}
			m_targetList.Add(target);
			RefreshColumnWidths();
		}

        #endregion
		/// <summary>
		/// refreshing hack to make columns right width
		/// </summary>
		private void RefreshColumnWidths()
        {
            foreach (GridViewColumn column in ((GridView)TargetView.View).Columns)
            {
                // Setting Width to 0 and then back to NaN (auto) makes the GridView measure the
                // column again for its new content.
                column.Width = 0;
                column.Width = Double.NaN;
            }
        }

        /// <summary>
        /// Initializes displayed columns
        /// </summary>
        private void SetColumns(VisibleColumns columns)
        {
            if (columns == null) return;

            // The columns are captured into an array first, so each index refers to the original
            // order and still names the right column after earlier ones are removed.
            GridViewColumn[] allColumns = ((GridView)TargetView.View).Columns.ToArray();
            if (!columns.DriveName) ((GridView)TargetView.View).Columns.Remove(allColumns[0]);
            if (!columns.DriveType) ((GridView)TargetView.View).Columns.Remove(allColumns[1]);
            if (!columns.Brand) ((GridView)TargetView.View).Columns.Remove(allColumns[2]);
            if (!columns.Media) ((GridView)TargetView.View).Columns.Remove(allColumns[3]);
            if (!columns.Port) ((GridView)TargetView.View).Columns.Remove(allColumns[4]);
            if (!columns.Device) ((GridView)TargetView.View).Columns.Remove(allColumns[5]);
        }

        /// <summary>
        /// Initializes language of the window
        /// </summary>
        private void SetLanguage(XmlDataProvider languageProvider)
        {
            // Without a provider, only the port and device headers change, and only when exactly
            // one transport is scanned.
            if (languageProvider == null)
            {
                if (m_scanEthernet == false && m_scanSerial == true)
                {
                    ((GridView)TargetView.View).Columns[4].Header = "Port";
                    ((GridView)TargetView.View).Columns[5].Header = "Device";
                }
                else if (m_scanEthernet == true && m_scanSerial == false) {
                    ((GridView)TargetView.View).Columns[4].Header = "IP";
                    ((GridView)TargetView.View).Columns[5].Header = "MAC";
                }
                return;
            }
            try
            {
                // A missing text node makes SelectSingleNode return null and InnerText throw. The
                // catch then leaves all remaining texts at their defaults.
                btnScan.Content = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0015']").InnerText;
                btnSelect.Content = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0016']").InnerText;
                btnCancel.Content = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0017']").InnerText;
                m_inUse = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0019']").InnerText;
				
				((GridView)TargetView.View).Columns[0].Header = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0007']").InnerText;
                ((GridView)TargetView.View).Columns[1].Header = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0008']").InnerText;
                ((GridView)TargetView.View).Columns[2].Header = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0009']").InnerText;
                ((GridView)TargetView.View).Columns[3].Header = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0010']").InnerText;

				m_title0 = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0001']").InnerText;
				m_title1 = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0002']").InnerText;
				m_title2 = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0003']").InnerText;
				m_title3 = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0004']").InnerText;
				m_title4 = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0005']").InnerText;
                Title = m_title0;


				String portSerial = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0011']").InnerText;
				String portEthernet = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0012']").InnerText;
				String deviceSerial = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0013']").InnerText;
				String deviceEthernet = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0014']").InnerText;

				// With both transports enabled, the headers combine both names; with neither, they
				// keep their XAML text.
				if (m_scanEthernet == true && m_scanSerial == false) {
					((GridView)TargetView.View).Columns[4].Header = portEthernet;
					((GridView)TargetView.View).Columns[5].Header = deviceEthernet;
				}				
				else if (m_scanEthernet == false && m_scanSerial == true) {
					((GridView)TargetView.View).Columns[4].Header = portSerial;
					((GridView)TargetView.View).Columns[5].Header = deviceSerial;
				}
				else if (m_scanEthernet == true && m_scanSerial == true) {
					((GridView)TargetView.View).Columns[4].Header = portSerial + " / " + portEthernet;
					((GridView)TargetView.View).Columns[5].Header = deviceSerial + " / " + deviceEthernet;
				}		
				
				m_serial = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0006']").InnerText;
                m_failedHMIcloseMessage = languageProvider.Document.SelectSingleNode("Language/Text[@ID='lang_text_device_scan_0018']").InnerText;
            }
            catch (Exception)
            {
            }
        }
        #endregion
        
        #region search methods
        /// <summary>
        /// Searches for devices
        /// </summary>
        private void Scan()
        {
            // Ignores a rescan while ScanSystem is still running.
            if (m_scanning == true) return;
            lblInUse.Content = string.Empty;
            m_reserved.Clear();
            m_timerValue = 0;
            m_Timer.Start();
            // Closes and forgets all current links and clears the list, so each scan starts from
            // an empty view.
            CloseHMIs();

            // A background thread, so a pending scan request does not keep the process alive.
            Thread thread = new Thread(new ThreadStart(ScanSystem));
            thread.IsBackground = true;
            thread.Start();

        }

        /// <summary>
        /// starts scanning thread
        /// </summary>
        private void ScanSystem()
		{
            // Covers only the request phase; discovery goes on in the scanner thread after this
            // returns to false.
            m_scanning = true;
            //clear lists		
            if (m_scanEthernet && m_client != null)
            {
                // Old client configurations are dropped before a fresh scan request goes out.
                m_client.RemoveAllConfigurations();
                //from ethernet	 
                m_client.SendScanRequest();
            }
            if (m_scanSerial)
            {
                //Serial port scan
                m_initSerials = true;
            }

            m_scanning = false;
		}

        /// <summary>
        /// close all hmi connections and clear lists
        /// </summary>
        private void CloseHMIs()
        {
			//clear targets and connections
            lock (m_Connections)
            {
                foreach (Connection connection in m_Connections)
                {
                    // A close failure is reported through ThrowExceptionEvent, and the remaining
                    // links are still closed.
                    try { connection.HMIConnection.Close(); }
                    catch (Exception ex) { ThrowException(new Exception(m_failedHMIcloseMessage, ex)); }
                }
                // m_targetList is bound to the view, so this must run on the UI thread, as all of
                // its callers do.
                m_targetList.Clear();
				m_Connections.Clear();
				
            }
        }

        #endregion


		/// <summary>
		/// list of selected items from the scan list
		/// </summary>
		public List<TargetDevice> SelectedList
		{
			// Filled only by btnSelect_Click; stays empty after Cancel or when the window is
			// closed otherwise.
			get { return m_SelectedList; }
		}


	}
}
