/*
 * Serial port that stops its underlying stream from being finalized while open and turns
 * finalization back on when disposed.
 */
using System;
using System.IO.Ports;

namespace Serial
{
    public class SerialPortWrapper:SerialPort
    {
        /// <summary>
        /// Open failures are swallowed, so callers must check IsOpen.
        /// </summary>
        new public void Open()
        {
            try
            {
                base.Open();
                GC.SuppressFinalize(BaseStream);
            }
            catch
            {
            }
        }

        new public void Dispose()
        {
            Dispose(true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.Container != null)
            {
                this.Container.Dispose();
            }

            try
            {                    
                // Undoes the SuppressFinalize from Open; any exception here, such as when
                // BaseStream is unavailable, is ignored.
                GC.ReRegisterForFinalize(BaseStream);
            }
            catch
            {
            }

            base.Dispose(disposing);
        }
    }
}
