/*
 * Decodes a 16-byte buffer into eight little-endian 16-bit fields, in order: seconds, minutes,
 * hours, day, month, year, weekday and summertime flag.
 */
using System;

namespace App
{ 
    public class ClockRecord
    {
        private UInt16 sec;
        private UInt16 min;
        private UInt16 hour;
        private UInt16 day;
        private UInt16 month;
        private UInt16 year;
        private UInt16 wday;
        private Int16 isdst;

        /// <summary>
        /// The data must hold at least 16 bytes; bytes 0x1E, 0x00 give Sec = 30.
        /// </summary>
        public ClockRecord(byte[] data)
        {
            Sec = (UInt16)(data[0] + (data[1] << 8));
            Min = (UInt16)(data[2] + (data[3] << 8));
            Hour = (UInt16)(data[4] + (data[5] << 8));
            Day = (UInt16)(data[6] + (data[7] << 8));
            Month = (UInt16)(data[8] + (data[9] << 8));
            Year = (UInt16)(data[10] + (data[11] << 8));
            Wday = (UInt16)(data[12] + (data[13] << 8));
            // Read as signed, so bytes 0xFF, 0xFF give -1.
            Isdst = (Int16)(data[14] + (data[15] << 8));
        }

        //number of Seconds (0-59)
        public UInt16 Sec
        {
            get { return sec; }
            set { sec = value; }
        }
        //number of minutes (0-59)
        public UInt16 Min
        {
            get { return min; }
            set { min = value; }
        }
        //number of hours  	  (0-23)
        public UInt16 Hour
        {
            get { return hour; }
            set { hour = value; }
        }
        //number of day    	(1-31)
        public UInt16 Day
        {
            get { return day; }
            set { day = value; }
        }
        //number of month  	(0-11)
        public UInt16 Month
        {
            get { return month; }
            set { month = value; }
        }
        //year - 1900  				
        public UInt16 Year
        {
            get { return year; }
            set { year = value; }
        }
        //day of week  	(0-6) 0=Sunday
        public UInt16 Wday
        {
            get { return wday; }
            set { wday = value; }
        }
        //  0 -summertime switch
        public Int16 Isdst
        {
            get { return isdst; }
            set { isdst = value; }
        }

        public long EpochSeconds
        {
            get
            {  
                // Packs rather than counts seconds: Sec fills bits 0-7, Min 8-15, Hour 16-23, Day
                // 24-31 and Month from bit 32, while Year, Wday and Isdst are left out. With Sec 5
                // and Min 1 the result is 5 + 256 = 261. A field above 255 spills into the next
                // field's bits.
                long time = (long)(Sec + (Min << 8) + (Hour << 16) + (Day << 24) + ((long)Month << 32));
                return time;
            }
        }
    }
}
