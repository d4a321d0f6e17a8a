using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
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
    public class SerialLinkTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "serial-" + Guid.NewGuid().ToString("N"));
        private readonly string m_host, m_drivePort;
        private readonly Process m_socat;

        public SerialLinkTests()
        {
            Directory.CreateDirectory(m_folder);
            m_host = Path.Combine(m_folder, "host");
            m_drivePort = Path.Combine(m_folder, "drive");
            m_socat = Process.Start("socat", "pty,raw,echo=0,link=" + m_host + " pty,raw,echo=0,link=" + m_drivePort);
            Assert.True(DriveLinkTests.WaitFor(() => File.Exists(m_host) && File.Exists(m_drivePort)));
        }

        public void Dispose()
        {
            m_socat.Kill();
            m_socat.WaitForExit();
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void HmiOverSerialCommAutobaudsStaysOnlineWhenIdleAndAnswersGetDeviceData()
        {
            Drive drive = Drive.Start(new DriveSettings { Port = 0, SerialPort = m_drivePort, Folder = Path.Combine(m_folder, "files"), MCode = "M5678" });
            HMIMain hmi = new HMIMain(new SerialComm(new SerialPortSettings { PortName = m_host }));
            try
            {
                Assert.True(DriveLinkTests.WaitFor(() => hmi.GetMode() == 1));
                for (Stopwatch idle = Stopwatch.StartNew(); idle.ElapsedMilliseconds < 3000; Thread.Sleep(10))
                    Assert.Equal(1, hmi.GetMode());
                List<byte> data;
                Assert.True(new ExternalMessageInterface2(hmi).GetDeviceData(2, out data));
                Assert.Equal("M5678", Encoding.ASCII.GetString(data.GetRange(34, 20).ToArray()).TrimEnd('\0'));
            }
            finally
            {
                hmi.Close();
                drive.Stop();
            }
        }

        [Fact]
        public void CloseEndsASerialSessionThatNeverCameOnline()
        {
            HMIMain hmi = new HMIMain(new SerialComm(new SerialPortSettings { PortName = m_host }));
            Thread.Sleep(500);
            hmi.Close();
            DriveLinkTests.AssertClosed(hmi);
        }
    }
}
