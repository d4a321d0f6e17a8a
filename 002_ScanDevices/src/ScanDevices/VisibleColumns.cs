using System;

namespace DeviceScan
{
    [Serializable]
    public class VisibleColumns
    {
        public bool DriveName { get; set; }
        public bool Brand { get; set; }
        public bool DriveType { get; set; }
        public bool Port { get; set; }
        public bool Device { get; set; }
        public bool Media { get; set; }
    }
}
