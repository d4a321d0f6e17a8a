using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace App
{
    /// <summary>
    /// Confirm page of the wizard: the modules of the package to transfer
    /// </summary>
    public partial class ConfirmPanel : UserControl
    {
        private DomainContext _domain;
        private string _statusMessage;
        private List<SelectableItem> _items = new List<SelectableItem>();

        public ConfirmPanel(DomainContext domain)
        {
            InitializeComponent();
            _domain = domain;
            LocalizeTexts();
        }

        public void LocalizeTexts()
        {
            _statusMessage = AppStartup.BootstrapperInstance.GetTextById("confirm.status");
            titleLabel.Text = AppStartup.BootstrapperInstance.GetTextById("confirm.label");
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
        }

        /// <summary>
        /// The nodes the user has selected, null if none
        /// </summary>
        public List<ConfigNode> SelectedNodes
        {
            get
            {
                List<ConfigNode> nodes = new List<ConfigNode>();
                foreach (SelectableItem item in _items)
                {
                    if (item.Selected)
                    {
                        nodes.Add(item.VCXFolder);
                    }
                }
                return nodes.Count > 0 ? nodes : null;
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible && _domain.Configuration != null)
            {
                _items = new List<SelectableItem>();
                foreach (ConfigNode node in _domain.Configuration.Nodes)
                {
                    _items.Add(new SelectableItem(node, null));
                }
                nodeList.ItemsSource = _items;
            }
        }
    }
}
