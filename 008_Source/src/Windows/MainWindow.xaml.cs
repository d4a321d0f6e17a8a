/*
 * Shows a window with the application icon, localized title and hint texts, and an RTF document
 * read from the application's base directory. The constructor loads the icon, then
 * ApplyLocalization sets texts and either fills the document viewer or collapses it and shrinks
 * the window. Text and resource keys come from StringLookup.Get with numeric ids.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;

namespace App{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Using the base directory rather than the working directory keeps the image path
            // valid wherever the program is started from.
            var path = System.AppDomain.CurrentDomain.BaseDirectory;
            var iconPath = System.IO.Path.Combine(path, "img/sutws.ico");
            Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(iconPath));
            LogoImage.Source = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(System.IO.Path.Combine(path, "img/sutws.ico")));
            // Must follow InitializeComponent, because it writes to named controls that exist only
            // after that call.
            ApplyLocalization(AppStartup.BootstrapperInstance);
            // A value that is not a string throws InvalidCastException here.
            TitleText.Text = (string)Application.Current.Resources[StringLookup.Get(180)];
            HintText.Text = (string)Application.Current.Resources[StringLookup.Get(195)];
        }

        /// <summary>
        /// Sets the localized texts and loads the document shown in the window
        /// </summary>
        /// <param name="localization">source of the localized texts</param>
        private void ApplyLocalization(LocalizationManager localization)
        {
            Title = localization.GetTextById(StringLookup.Get(1));
            FileNameText.Text = localization.GetTextById(StringLookup.Get(38));
            string documentPath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, StringLookup.Get(75));
            if (File.Exists(documentPath))
            {
                // FileShare.Read lets other readers open the file meanwhile. The stream is
                // disposed once Load has copied its content into the document.
                using (FileStream stream = new FileStream(documentPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    FlowDocument document = new FlowDocument();
                    TextRange range = new TextRange(document.ContentStart, document.ContentEnd);
                    range.Load(stream, DataFormats.Rtf);
                    DocumentBox.Document = document;
                }
            }
            else
            {
                // No document to show: shrink the window and hide the viewer
                Height = 300;
                Width = 500;
                DocumentBox.Visibility = Visibility.Collapsed;
            }
            if (!string.IsNullOrEmpty(AppStartup.Copyright))
            {
                StatusText.Text = AppStartup.Copyright;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }

    public class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// The argument is discarded, and the attribute stores nothing.
        /// </summary>
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
