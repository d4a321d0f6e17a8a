// Stand-in for WPF's PresentationFramework (Windows only; it cannot be loaded on Linux). The test host loads it in its
// place so that the program's application class (App.AppStartup) and the language switch (App.LocalizationManager),
// which asks the application for its main window, can run there without windows. It holds only the members that they
// call; it carries the original's public key so that the runtime binds the program's reference to it.
namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        // no window is opened in the test host
        public Window MainWindow { get; }
    }

    public class FrameworkElement
    {
        public object FindResource(object resourceKey)
        {
            throw new NotSupportedException("The test host opens no windows: " + resourceKey);
        }
    }

    public class Window : FrameworkElement
    {
    }
}

namespace System.Windows.Data
{
    public class XmlDataProvider
    {
        public Uri Source { get; set; }
    }
}
