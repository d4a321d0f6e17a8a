using System;

namespace App
{
    /// <summary>
    /// Receives the durations measured by MethodTimer.
    /// </summary>
    public interface ITimedNotifier
    {
        void Notify(string name, TimeSpan elapsed);
    }
}
