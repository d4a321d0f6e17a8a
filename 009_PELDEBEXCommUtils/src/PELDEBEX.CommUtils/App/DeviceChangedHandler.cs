/*
 * DeviceChangeWatcher raises its DeviceChanged event through this handler signature when a device
 * arrives.
 */
namespace App
{
    public delegate void DeviceChangedHandler(object sender, FrameEventArgs e);
}
