using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace App
{
    /// <summary>
    /// Interaction logic for UpdatingToolUserControl.xaml
    /// </summary>
    public partial class PortSettingsControl : UserControl
    {
        #region private Members
        DomainContext _parent;

        private int _baudRate;
        private string _statusMessage = "No Update";
        private Visibility _comPortVisibility = Visibility.Collapsed;
        private string _comPort = String.Empty;
        #endregion

        /// <summary>
        /// Constructor for the User Control. This initializes the components and stores a reference to the parent control
        /// </summary>
        /// <param name="parent"></param>
        public PortSettingsControl(DomainContext parent)
        {
            InitializeComponent();
            
            this._parent = parent;
            LoadLabels();
            PopulateFilePathComboBox();
            PopulateBaudRateCombobox();
        }
        public event CompletionCallback Completed;

        /// <summary>
        /// Sets the different controls usern interafce text to the current language
        /// </summary>
        public void LoadLabels()
        {
            _statusMessage = AppStartup.BootstrapperInstance.GetTextById("updatingtool.noupdate");
            portLabel.Text = AppStartup.BootstrapperInstance.GetTextById("updatingtool.comport");
            baudLabel.Text = AppStartup.BootstrapperInstance.GetTextById("updatingtool.baudrate");
        }

        /// <summary>
        /// Runs through the filehandler class and pulls out the supported com ports and puts them in the combo box
        /// </summary>
        private void PopulateFilePathComboBox()
        {
            portComboBox.Items.Clear();
            // Get the supported interfaces from scan file.
            String[] interfaces = _parent._scanFile.SerialPortFriendlyNames;
            bool bFirst = false;

            foreach (string curInterface in interfaces)
            {
                string CurrentCom = _parent._scanFile.GetSerialPortName(curInterface);
                // Populate the combo box.
                ComboBoxItem soft_intf_item = new ComboBoxItem();
                soft_intf_item.Content = curInterface;
                int item = portComboBox.Items.Add(soft_intf_item);
                if (!bFirst)
                {
                    portComboBox.SelectedItem = soft_intf_item;
                }

                if (CurrentCom == _parent._scanFile.PortName)
                {
                    portComboBox.SelectedItem = soft_intf_item;
                    bFirst = true;
                }
                // Check if Com port was passed as a command line argument to the executable
                if (CurrentCom == AppStartup.CurrentOptions.CommOptions.ComPort)
                {
                    if (!bFirst)
                    {
                        portComboBox.SelectedItem = soft_intf_item;
                        bFirst = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs through the filehandler class and pulls out the uniqiue baud rates and puts them in the combo box
        /// </summary>
        private void PopulateBaudRateCombobox()
        {
            baudComboBox.Items.Clear();
            // Get the distinct baud rates from scan file.
            Int32[] baudRates = _parent._scanFile.BaudRateOptions;
            bool bFirst = false;

            foreach (Int32 curRate in baudRates)
            {
                // Populate the combo box.
                ComboBoxItem hw_intf_item = new ComboBoxItem();
                hw_intf_item.Content = curRate.ToString();
                int item = baudComboBox.Items.Add(hw_intf_item);
                if (curRate == _parent._scanFile.BaudRate)
                {
                    baudComboBox.SelectedItem = hw_intf_item;
                    bFirst = true;
                }
                if (curRate == AppStartup.CurrentOptions.CommOptions.BaudRate)
                {
                    if (!bFirst)
                    {
                        baudComboBox.SelectedItem = hw_intf_item;
                        bFirst = true;
                    }
                }
            }
        }


        /// <summary>
        /// Fills the combo boxes again each time the page is shown (ports may have been plugged in since)
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                PopulateFilePathComboBox();
                PopulateBaudRateCombobox();
            }
        }

        #region Public Fields

        /// <summary>
        /// Gets the dislplay message to dispaly in the label followign a status change
        /// </summary>
        public string StatusMessage
        {
            get
            {
                return _statusMessage;
            }
        }

        /// <summary>
        /// gets the com port selected or entered by the user
        /// </summary>
        public string ComPort
        {
            get
            {
                if (_comPort != String.Empty || portComboBox.SelectedIndex < 0)
                {
                    return _comPort;
                }
                ComboBoxItem selectedItem = (ComboBoxItem)portComboBox.Items[portComboBox.SelectedIndex];
                AppStartup.CurrentOptions.CommOptions.ComPort = _parent._scanFile.GetSerialPortName((string)selectedItem.Content);
                return AppStartup.CurrentOptions.CommOptions.ComPort;
            }
        }

        /// <summary>
        /// gets the baud rate entered by or selected by the user
        /// </summary>
        public int BaudRate
        {
            get
            {
                if (_baudRate != 0)
                {
                    return _baudRate;
                }
                ComboBoxItem selectedItem = (ComboBoxItem)baudComboBox.Items[baudComboBox.SelectedIndex];
                AppStartup.CurrentOptions.CommOptions.BaudRate = Convert.ToInt32((string)selectedItem.Content);
                return AppStartup.CurrentOptions.CommOptions.BaudRate;
            }
        }
        #endregion
    }
}
