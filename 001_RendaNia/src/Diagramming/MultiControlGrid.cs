using System.Windows.Controls;

namespace RendaNia.UIComponents
{
    /// <summary>
    /// A grid holding the sub controls of a diagram shape.
    /// </summary>
    public class MultiControlGrid : Grid
    {
    }
}
