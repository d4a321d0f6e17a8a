/*
 * A dialog window that lists CompareRows in listView. One constructor uses default data; the other
 * also fills the title, headers, prompt and button texts and passes the difference, no-difference
 * and missing texts on to CompareRows. Both bind the data in Init, and OK accepts the dialog.
 */
using System.Windows;

namespace RendaNia.UIComponents
{
    /// <summary>
    /// Interaction logic for CompareView.xaml
    /// </summary>
    public partial class CompareView : Window
    {
        public CompareRows CompareRowsData{ get; set; }

        public CompareView()
        {
            InitializeComponent();

            // Init data.
            CompareRowsData = new CompareRows();

            // Init binds the instance assigned just above, so it must come after that assignment;
            // assigning CompareRowsData later does not rebind listView.
            Init();
        }

        public CompareView(string title, string description, string nameColumnHeaderText, string oldValueHeaderText, string newValueHeaderText,
                           string differenceText, string noDifferenceText, string missingText, string prompt, string okButtonContent, string cancelButtonContent)
        {
            InitializeComponent();

            // Set strings.
            Title = title;
            DescriptionTextBlock.Text = description;
            NameColumn.Header = nameColumnHeaderText;
            OldValueColumn.Header = oldValueHeaderText;
            NewValueColumn.Header = newValueHeaderText;
            PromptTextBlock.Text = prompt;
            OKButton.Content = okButtonContent;
            CancelButton.Content = cancelButtonContent;

            // Init data.
            CompareRowsData = new CompareRows(differenceText, noDifferenceText, missingText);

            // Same ordering rule as in the default constructor: the rows must exist before Init
            // binds them.
            Init();
        }

        private void Init()
        {
            // Set item source.
            listView.ItemsSource = CompareRowsData;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, which then returns true;
            // on a window not shown modally WPF throws InvalidOperationException.
            DialogResult = true;
        }
    }
}
