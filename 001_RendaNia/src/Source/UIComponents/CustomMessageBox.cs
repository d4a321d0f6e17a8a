using System.Windows;

namespace RendaNia.UIComponents
{
    /// <summary>
    /// Shows the library's message boxes.
    /// </summary>
    public static class CustomMessageBox
    {
        public static MessageBoxResult Show(string message)
        {
            return MessageBox.Show(message);
        }

        public static MessageBoxResult Show(Window owner, string message, string caption, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            return MessageBox.Show(owner, message, caption, buttons, image, defaultResult);
        }
    }
}
