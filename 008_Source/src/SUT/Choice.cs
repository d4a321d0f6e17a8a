namespace App
{
    /// <summary>
    /// Steps of the export of events (MainWindow3)
    /// </summary>
    public enum Choice
    {
        First,
        Second,
        Third,
        Fourth,
        Fifth
    }
}
