// Stand-in for WPF's PresentationCore (Windows only; it cannot be loaded on Linux). The test host loads it in its
// place so that classes of the program that hold a System.Windows.Visibility (the options, SUT.Settings.GeneralOptions)
// can be created and saved there. It holds only that type, with WPF's values; it is signed with the public key of the
// original (PresentationCore.pub) so that the runtime binds the program's reference to it.
namespace System.Windows
{
    public enum Visibility : byte
    {
        Visible,
        Hidden,
        Collapsed
    }
}
