using System;

namespace App
{
    /// <summary>
    /// Arguments of the DeviceChanged event of DeviceChangeWatcher.
    /// </summary>
    public class FrameEventArgs : EventArgs
    {
    }
}
