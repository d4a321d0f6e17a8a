namespace RendaNia.Diagramming.Connectors
{
    /// <summary>
    /// A line that connects two diagram shapes.
    /// </summary>
    public interface IShapeConnector
    {
    }
}
