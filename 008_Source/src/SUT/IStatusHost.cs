namespace App
{
    /// <summary>
    /// Window that shows the status message of its pages
    /// </summary>
    public interface IStatusHost
    {
        string StatusMessage { set; }
    }
}
