namespace App.Setup
{
    /// <summary>
    /// Exit codes of the updater (0: normal end)
    /// </summary>
    public enum OptionKind
    {
        AnotherInstanceRunning = 1,
        WrongArgumentCount = 2,
        UnhandledException = 3
    }
}
