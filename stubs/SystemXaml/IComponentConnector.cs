// Stand-in for WPF's System.Xaml (Windows only; it cannot be loaded on Linux). The test host loads it in its place so
// that the main window's class (App.MainWindow2), which implements IComponentConnector, can be loaded there. It holds
// only that interface, with the members that the window implements; it carries the original's public key.
namespace System.Windows.Markup
{
    public interface IComponentConnector
    {
        void Connect(int connectionId, object target);

        void InitializeComponent();
    }
}
