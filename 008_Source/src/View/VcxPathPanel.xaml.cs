using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace App
{
    /// <summary>
    /// Start page of the wizard: the package (.vcx) to transfer
    /// </summary>
    public partial class VcxPathPanel : UserControl
    {
        private string _statusMessage;

        public VcxPathPanel()
        {
            InitializeComponent();
            LocalizeTexts();
        }

        public void LocalizeTexts()
        {
            _statusMessage = AppStartup.BootstrapperInstance.GetTextById("vcxpath.status");
            pathLabel.Text = AppStartup.BootstrapperInstance.GetTextById("vcxpath.label");
            browseButton.Content = AppStartup.BootstrapperInstance.GetTextById("vcxpath.browse");
        }

        public string VcxPath
        {
            get { return pathTextBox.Text; }
            set { pathTextBox.Text = value; }
        }

        public bool IsValid
        {
            get { return File.Exists(VcxPath); }
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
        }

        private void PathTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            MainWindow2 window = Window.GetWindow(this) as MainWindow2;
            if (window != null)
            {
                window.UpdateButtons();
            }
        }
    }
}
