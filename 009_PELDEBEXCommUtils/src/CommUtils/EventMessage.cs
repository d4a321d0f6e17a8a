/*
 * Holds status shared across the program in static fields: a log message, a progress value,
 * maximum and percent, two pause-related flags and an exit-confirmation flag. Each value is stored
 * through a Set method or setter and read back unchanged through the matching getter, with no
 * checks or conversions. Only the message is read and written under a lock.
 */
using System;

namespace CommUtils
{
    /// <summary>
    /// Static class which holds status messages, progress values and pause state
    /// </summary>
    public static class EventMessage
    {
        /// <summary>
        /// Starts true, so exit confirmation is on until ConfirmExit is set to false.
        /// </summary>
        private static bool m_confirmExit = true;

        // for messages
        private static string m_sMessage = string.Empty;
        /// <summary>
        /// Used only by SetMessage and GetMessage; no other field is guarded by it.
        /// </summary>
        private static readonly object m_messageLock = new object();

        //for progressbar values
        private static double m_dValue = 0.0f;
        private static double m_dMaximum = 0.0f;
        /// <summary>
        /// Stored as given; it is not clamped or computed from the value and maximum.
        /// </summary>
        private static Int32 m_iPercent = 0;

        //for pause-button
        private static bool m_bCanContinue = false;
        /// <summary>
        /// Starts true, while the continue flag starts false; the two are set independently.
        /// </summary>
        private static bool m_bReady = true;

        //------------------------
        // Messages (for log box)
        //------------------------
        public static void SetMessage(string message)
        {
            lock (m_messageLock)
            {
                m_sMessage = message;
            }
        }

        public static string GetMessage()
        {
            lock (m_messageLock)
            {
                return m_sMessage;
            }
        }

        //------------------------
        // Progress bar
        //------------------------
        public static void SetProgressBarValue(double value)
        {
            m_dValue = value;
        }

        public static double GetProgressBarValue()
        {
            return m_dValue;
        }

        public static void SetProgressBarMaximum(double value)
        {
            m_dMaximum = value;
        }

        public static double GetProgressBarMaximum()
        {
            return m_dMaximum;
        }

        public static void SetPercent(Int32 value)
        {
            m_iPercent = value;
        }

        public static Int32 GetPercent()
        {
            return m_iPercent;
        }

        //------------------------
        // Pause button
        //------------------------

        public static void SetStatus(bool value)
        {
            m_bReady = value;
        }

        public static bool GetStatus()
        {
            return m_bReady;
        }

        public static void SetContinue(bool value)
        {
            m_bCanContinue = value;
        }

        public static bool GetContinue()
        {
            return m_bCanContinue;
        }

        /// <summary>
        /// Asks for confirmation before exit.
        /// </summary>
        public static bool ConfirmExit
        {
            get { return m_confirmExit;  }
            set { m_confirmExit = value; }
        }
    }
}
