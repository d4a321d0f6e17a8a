using System;
using System.Runtime.InteropServices;

namespace App
{
    /// <summary>
    /// Turns WM_DEVICECHANGE window messages into the DeviceChanged event. The owner must pass each
    /// window message to HandleWindowMessage.
    /// </summary>
    public class DeviceChangeWatcher
    {
        #region Constants

        // See these web sites for information:
        // • "Registering for Device Notification": http://msdn.microsoft.com/en-us/library/aa363431(VS.85).aspx
        // • Enumerating Devices: http://www.icculus.org/SDL_sixense/enum_8c-source.html
        // • http://www.functionx.com/visualc/controls/hotplug.htm

        /*
          Microsoft SDK/include/dbt.h:
          #define WM_DEVICECHANGE             0x0219  // device change event     
         */
        private const int WM_DEVICECHANGE = 537;

        /*
         Microsoft SDK/include/dbt.h:
          #define BROADCAST_QUERY_DENY        0x424D5144  // Return this value to deny shutdown
         */

        /*
          windows/um/dbt.h:
          // Events:
          #define DBT_DEVICEARRIVAL               0x8000  // system detected a new device        
          #define DBT_DEVICEQUERYREMOVE           0x8001  // wants to remove, may fail
          #define DBT_DEVICEREMOVECOMPLETE        0x8004  // device is gone      
         */
        private const int DBT_DEVICETYPEDEVICEINTERFACE = 5;
        private const int DBT_DEVICETYPELEN = 6;
        /// <summary>
        /// This is the decimal form of the dbt.h value 0x424D5144 quoted above.
        /// </summary>
        private const int BROADCAST_QUERY_DENY = 1112363332;
        private const int DBT_DEVNODES_CHANGED = 0x0007;
        private const int DBT_DEVICEQUERYREMOVE = 0x8001;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVTYP_VOLUME = 2;
        #endregion

        private IntPtr mHwnd;
        private string mStrDevicePath;

        #region Public Events
        public DeviceChangeWatcher(IntPtr windowHandle)
        {
            mHwnd = windowHandle;
            mStrDevicePath = "";
        }
        public event DeviceChangedHandler DeviceChanged;  ///< multicast event
        #endregion

        #region Public properties
        public string DeviceName
        {
            get { return mStrDevicePath; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Only DBT_DEVICEARRIVAL raises the event. Other device events and messages already marked
        /// handled pass through untouched. It always returns zero.
        /// </summary>
        public IntPtr HandleWindowMessage(IntPtr CWnd, int Message, IntPtr wParam, IntPtr lParam, ref bool Handled)
        {
            if (!Handled)
            {
                if (Message == WM_DEVICECHANGE)
                {
                    int wParamInt;
                    // ToInt32 throws OverflowException in a 64-bit process if wParam does not fit
                    // in 32 bits.
                    wParamInt = wParam.ToInt32();
                    if (wParamInt == DBT_DEVICEARRIVAL)
                    {
                        // The message is marked handled even with no subscribers, so later hooks
                        // still see Handled as true.
                        Handled = true;
                        // Copying to a local keeps an unsubscribe between the null check and the
                        // call from causing a null reference.
                        DeviceChangedHandler myEvent = DeviceChanged;
                        if (myEvent != null)
                        {
                            // Raise the device changed event.
                            myEvent(this, new FrameEventArgs());
                        }
                    }
                }
            }
            return (IntPtr.Zero);
        }
        #endregion

        #region Private members
        private class NativeMethods
        {
            [DllImport("user32.dll", EntryPoint = "RegisterDeviceNotification", CharSet = CharSet.Auto)]
            public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr NotificationFilter,
            UInt32 Flags);

            [DllImport("user32.dll", EntryPoint = "UnregisterDeviceNotification", CharSet = CharSet.Auto)]
            public static extern UInt32 UnregisterDeviceNotification(IntPtr Handle);
        }
        #endregion

        public struct ViewportRect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Sequential layout keeps the fields in their declared order when marshalled to native
        /// code.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DeviceBroadcastHandle
        {
            /// <summary>
            /// The size of the structure, in bytes.
            /// </summary>
            public Int32 Size;

            /// <summary>
            /// The device type.
            /// </summary>
            public Int32 DeviceType;

            /// <summary>
            /// Reserved; do not use.
            /// </summary>
            public Int32 Reserved;

            public IntPtr Handle;

            public IntPtr HandleNotify;

            public Guid ClassGuid;

            public Int64 NameOffset;

            public byte DataFlagA;
            public byte DataFlagB;
        }
    }
}
