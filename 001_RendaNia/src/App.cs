namespace App {
    public interface IConnectable {
        bool CanConnect {
            get;
        }

    }
    /// <summary>
    /// Same signature as StatusReportHandler, but the two delegate types aren't interchangeable.
    /// </summary>
    public delegate void ProgressReportHandler(LogEntry report);
    public delegate void StatusReportHandler(LogEntry report);
}
