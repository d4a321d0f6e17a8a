using System.IO.Ports;

namespace App
{
    ///<summary>
    /// Wrapper to add/override functionalities to SerialPort.
    /// Basically will allow me to disconnect/dispose/close a Port before disposing the connection.
    /// Due to the fact in some devices there is some problem that won't let me disconnect the USB.
    /// </summary>
    public class SerialPortHandle : SerialPort
    {
        /// <summary>
        /// Dispose the serial connection.
        /// This will close the serial port and let free the port to connect to future session.
        /// </summary>
        public new void Dispose()
        {
            // new hides Component.Dispose, so this runs only through a SerialPortHandle reference.
            // Through IDisposable or SerialPort the override below runs instead.
            try
            {
                base.Close();
            }
            finally
            {
                try
                {
                    // Exceptions from the stream are swallowed. An exception from Close still
                    // propagates after this block.
                    base.BaseStream.Dispose();
                }
                catch { }
            }
        }

        /// <summary>
        /// Specify to reset the device we are using, by making a restart when active connection
        /// </summary>
        public void ResetDeviceOnConnect() { DtrEnable = true; }

        /// <summary>
        /// Releases the container, the stream of the port and the port itself
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the container disposes every component it holds, including this port
                // when it was added there.
                if(this.Container != null)
                    this.Container.Dispose();
            }
            
            try
            {
                // BaseStream throws when the port is not open. Ignoring that lets base.Dispose
                // always run.
                base.BaseStream.Dispose();
            }
            catch
            { }
            
            base.Dispose(disposing);
        }
    }
}
