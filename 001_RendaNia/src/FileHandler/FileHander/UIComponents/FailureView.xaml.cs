/*
 * Code-behind for a dialog that lists failures in a sortable list view bound to FailureRowsData.
 * The parameterised constructor sets the title, column headers and button text, and hides the
 * description when it is empty. Both constructors create the row collection and bind it after
 * InitializeComponent. OK sets DialogResult to true, and clicking a column header sorts the list
 * by that header's text.
 */
using System.Windows;
using RendaNia.UIComponents;

namespace RendaNia.UIComponents
{
    /// <summary>
    /// Interaction logic for FailureView.xaml
    /// </summary>
    public partial class FailureView : Window
    {
        public FailureView()
        {
            InitializeComponent();
            FailureRowsData = new FailureRows();
            Init();
        }

        public FailureView(string title, string description, string idColumnHeaderText, string nameColumnHeaderText, 
                            string descriptionHeaderText, string okButtonContent)
        {
            InitializeComponent();

            Title = title;

            if (!string.IsNullOrEmpty(description))
            {
                DescriptionTextBlock.Text = description;
            }
            else
            {
                DescriptionTextBlock.Visibility = System.Windows.Visibility.Collapsed;
            }

            IDColumn.Header = idColumnHeaderText;
            NameColumn.Header = nameColumnHeaderText;
            DescriptionColumn.Header = descriptionHeaderText;

            OKButton.Content = okButtonContent;

            FailureRowsData = new FailureRows();
            Init();
        }

        private void Init()
        {
            // Binding happens once, so assigning a new FailureRowsData later does not update
            // ItemsSource. Add rows to the existing collection instead.
            listView.ItemsSource = FailureRowsData;
        }

        #region Event handlers

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and returns true to the
            // caller.
            DialogResult = true;
        }

        private void listView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clicks that do not start on a column header are ignored, and any exception
                // thrown while sorting is caught and discarded.
                var headerClicked = e.OriginalSource as System.Windows.Controls.GridViewColumnHeader;

                if (headerClicked == null)
                {
                    return;
                }

                ListViewSorter.SortListView(listView, headerClicked.Column.Header.ToString());
            }
            catch (System.Exception)
            {
            }
        }

        #endregion Event handlers

        #region Properties

        public FailureRows FailureRowsData { get; set; }

        #endregion Properties
    }
}
