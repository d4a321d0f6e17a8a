namespace App
{
    public enum Priority
    {
        Low,
        Normal,
        High,
        Critical,
        // the states of an export step (MainWindow3, StepStatusViewModel)
        Succeeded = Low,
        Running = High,
        Failed = Critical
    }
}
