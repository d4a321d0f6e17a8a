/*
 * Represents one serial or Ethernet link to a device. It holds the HMI connection, the addressing
 * details, whether the device is already listed, and a timestamp. The scanner uses that timestamp
 * to space out retries after a failed device-type lookup.
 */
using System;
using HMI;
using CommInterfaces;

namespace DeviceScan
{
	//connection class

	public class Connection
	{
		private bool m_needsWaitTime = false;
		private DateTime m_lastScan = DateTime.Now;
		public HMIMain HMIConnection { get; set; }
		public bool Opened { get; set; }

        public string Port { get; set; }
        public ushort EthernetPort { get; set; }
        public string Device { get; set; }

		public ConnectionType Type { get; set; }

		public void TagScanTime() {
			// Once set, the flag stays true; later calls only move the timestamp forward.
			m_needsWaitTime = true;
			m_lastScan = DateTime.Now; 
		}
		public double TimeFromLastScanInSec {
			get {
				// Both sides are converted to UTC, so a daylight-saving change between TagScanTime
				// and now does not skew the elapsed seconds.
				TimeSpan time = DateTime.Now.ToUniversalTime() - m_lastScan.ToUniversalTime();
				return time.TotalSeconds;
			}	
		}
		public bool NeedsWaitTime {
			get { return m_needsWaitTime; }
		}
		
		public enum ConnectionType
		{
			Unknown,
            Serial,
            Ethernet
		}
		
		public Connection()
		{
			Type = ConnectionType.Unknown;
		}

	}
}
