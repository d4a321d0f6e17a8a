namespace App
{
    /// <summary>
    /// Raised by a wizard page when it has done its part
    /// </summary>
    public delegate void CompletionCallback();
}
