using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ConfigClient;
using DeviceScan;
using DriveStandIn;
using HMI;
using TcpIp;
using Xunit;

namespace SUT.Tests
{
    /// <summary>
    /// The device scan's network scan and identification, against the drive stand-in
    /// </summary>
    public class DeviceScanTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "scan-" + Guid.NewGuid().ToString("N"));
        private readonly Drive m_drive;
        private readonly Connection m_connection = new Connection();

        public DeviceScanTests()
        {
            DriveSettings settings = new DriveSettings { Port = 0, Folder = m_folder, MCode = "M1234", DeviceType = 7, MAC = "02:00:00:00:00:07" };
            settings.Variables["301/80/7"] = "Pump drive";
            m_drive = Drive.Start(settings);
            m_connection.HMIConnection = new HMIMain(new TCPComm(new TCPCommSettings("127.0.0.1", m_drive.Port, 512, 2)));
            Assert.True(DriveLinkTests.WaitFor(() => m_connection.HMIConnection.GetMode() == 1));
        }

        public void Dispose()
        {
            m_connection.HMIConnection.Close();
            m_drive.Stop();
            Directory.Delete(m_folder, true);
        }

        // the configurator stand-in reads its setting from the native environment
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        [Fact]
        public void NetworkScanReportsTheDrive()
        {
            // a second drive: the wrapper scans twice for each address of this machine, each drive is reported once
            Drive second = Drive.Start(new DriveSettings { Port = 0, Folder = Path.Combine(m_folder, "second"), MAC = "02:00:00:00:00:08" });
            setenv("CONFIGURATOR_DRIVES", "127.0.0.1:" + m_drive.Port + ",127.0.0.1:" + second.Port, 1);
            ConfiguratorClientWrapp64 client = new ConfiguratorClientWrapp64();
            List<TargetConfiguration> targets = new List<TargetConfiguration>();
            client.ScanRequestEvent += target => targets.Add(target);
            client.SetMessageFilters(new[] { "PELDEBEX" });
            client.RemoveAllConfigurations();
            Assert.Equal(ConfiguratorClientWrapp64.CONFIGURATION_SETUP_SUCCESSFUL, client.SendScanRequest());
            Assert.False(client.ISScanning());
            Assert.Single(targets, target => target.IP == "127.0.0.1" && target.MAC == "02:00:00:00:00:07");
            Assert.Single(targets, target => target.IP == "127.0.0.1" && target.MAC == "02:00:00:00:00:08");
            client.Close();
            second.Stop();
        }

        [Fact]
        public void IdentificationCheckerIdentifiesTheDriveAndReadsItsName()
        {
            IdentificationChecker checker = new IdentificationChecker(m_connection.HMIConnection);
            IdentificationStructure identification;
            Assert.True(checker.CheckIdentification(out identification));
            TargetDevice device = new TargetDevice(m_connection) { DriveIdentity = identification };
            List<DeviceIdentification> known = new List<DeviceIdentification> { new DeviceIdentification("M1234", 7, 3, "PELDEBEX", "VX", 100, null) };
            string name, type, brand;
            int driveType;
            Assert.True(checker.GetDriveInfo(known, device.MCode, device.DeviceType, out name, out type, out brand, out driveType));
            Assert.Equal("Pump drive", name);
            Assert.Equal("PELDEBEX VX", type);
        }

        [Fact]
        public void DriveWhoseMCodeIsNotKnownIsNotOffered()
        {
            IdentificationChecker checker = new IdentificationChecker(m_connection.HMIConnection);
            IdentificationStructure identification;
            Assert.True(checker.CheckIdentification(out identification));
            TargetDevice device = new TargetDevice(m_connection) { DriveIdentity = identification };
            List<DeviceIdentification> known = new List<DeviceIdentification> { new DeviceIdentification("M9999", 7, 3, "PELDEBEX", "VX", 1, null) };
            string name, type, brand;
            int driveType;
            Assert.False(checker.GetDriveInfo(known, device.MCode, device.DeviceType, out name, out type, out brand, out driveType));
        }
    }
}
