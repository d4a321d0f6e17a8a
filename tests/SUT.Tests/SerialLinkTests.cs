using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using DriveStandIn;
using EMI;
using HMI;
using Serial;
using Xunit;

namespace SUT.Tests
{
    /// <summary>
    /// HMI over the serial link, the drive stand-in on the other end of a pseudo-terminal pair (socat)
    /// </summary>
    public class SerialLinkTests
    {
        [Fact]
        public void HmiOverSerialCommAutobaudsAndAnswersGetDeviceData()
        {
            string folder = Path.Combine(Path.GetTempPath(), "serial-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string host = Path.Combine(folder, "host"), drivePort = Path.Combine(folder, "drive");
            Process socat = Process.Start("socat", "pty,raw,echo=0,link=" + host + " pty,raw,echo=0,link=" + drivePort);
            Drive drive = null;
            HMIMain hmi = null;
            try
            {
                Assert.True(DriveLinkTests.WaitFor(() => File.Exists(host) && File.Exists(drivePort)));
                drive = Drive.Start(new DriveSettings { Port = 0, SerialPort = drivePort, Folder = Path.Combine(folder, "files"), MCode = "M5678" });
                hmi = new HMIMain(new SerialComm(new SerialPortSettings { PortName = host }));
                Assert.True(DriveLinkTests.WaitFor(() => hmi.GetMode() == 1));
                List<byte> data;
                Assert.True(new ExternalMessageInterface2(hmi).GetDeviceData(2, out data));
                Assert.Equal("M5678", Encoding.ASCII.GetString(data.GetRange(34, 20).ToArray()).TrimEnd('\0'));
            }
            finally
            {
                if (hmi != null)
                    hmi.Close();
                if (drive != null)
                    drive.Stop();
                socat.Kill();
                socat.WaitForExit();
                Directory.Delete(folder, true);
            }
        }
    }
}
