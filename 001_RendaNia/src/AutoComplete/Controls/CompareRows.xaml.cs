/*
 * Dialog that lists name, old value and new value rows bound to a CompareRows collection. Its
 * texts either come from the XAML and the collection defaults, or are all supplied through the
 * second constructor.
 */
using System.Windows.Controls;
using RendaNia.UIComponents;
using System.Windows;

namespace App
{
    /// <summary>
    /// Interaction logic for CompareRows.xaml
    /// </summary>
    public partial class CompareWindow : Window
    {
        public CompareWindow()
        {
            InitializeComponent();

            // Uses the collection's built-in tooltip texts.
            CompareRowsData = new CompareRows();
            SetupView();
        }

        public CompareWindow(string windowTitle, string gridText, string columnNameText, string columnOldText, string columnNewText, string differenceTooltipText, string noDifferenceTooltipText, string missingTooltipText, string firstLabelText, string okText, string cancelText)
        {
            InitializeComponent();

            Title = windowTitle;
            SecondLabel.Text = gridText;
            NameColumn.Header = columnNameText;
            OldValueColumn.Header = columnOldText;
            NewValueColumn.Header = columnNewText;
            FirstLabel.Text = firstLabelText;
            OkButton.Content = okText;
            CancelButton.Content = cancelText;

            // The three tooltip texts become the defaults for rows added through ApplyTooltips.
            CompareRowsData = new CompareRows(differenceTooltipText, noDifferenceTooltipText, missingTooltipText);
            SetupView();
        }

        void SetupView()
        {
            // Rows added to CompareRowsData after this point appear in the list because the
            // collection raises change notifications.
            CompareList.ItemsSource = CompareRowsData;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and returns true to the
            // caller.
            DialogResult = true;
        }

        public CompareRows CompareRowsData { get; set; }
    }
}
