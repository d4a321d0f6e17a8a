using System;
using System.Windows.Media.Imaging;

namespace RendaNia.UIComponents
{
    /// <summary>
    /// Loads the library's icons and images from files.
    /// </summary>
    public static class WPFTools
    {
        public static BitmapFrame LoadIconFromFile(string path)
        {
            return BitmapFrame.Create(new Uri(path));
        }

        public static BitmapImage LoadBitmapImageFromFile(string path)
        {
            return new BitmapImage(new Uri(path));
        }
    }
}
