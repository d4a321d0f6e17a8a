using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using CommInterfaces;
using CommUtils;
using DriveStandIn;
using EMI;
using HMI;
using TcpIp;
using Xunit;

namespace SUT.Tests
{
    /// <summary>
    /// HMI over TCP and EMI jobs against the drive stand-in
    /// </summary>
    public class DriveLinkTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "drive-" + Guid.NewGuid().ToString("N"));
        private readonly Drive m_drive;
        private readonly HMIMain m_hmi;

        public DriveLinkTests()
        {
            DriveSettings settings = new DriveSettings { Port = 0, Folder = m_folder, MCode = "M1234", DeviceType = 7 };
            settings.Variables["301/80/7"] = "Pump drive";
            m_drive = Drive.Start(settings);
            m_hmi = new HMIMain(new TCPComm(new TCPCommSettings("127.0.0.1", m_drive.Port, 512, 2)));
            Assert.True(WaitFor(() => m_hmi.GetMode() == 1));
        }

        public void Dispose()
        {
            m_hmi.Close();
            m_drive.Stop();
            Directory.Delete(m_folder, true);
        }

        internal static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++)
                Thread.Sleep(10);
            return condition();
        }

        // After Close a request ends at once, offline, and neither thread of the session is alive
        internal static void AssertClosed(HMIMain hmi)
        {
            Stopwatch watch = Stopwatch.StartNew();
            Assert.NotEqual((int)SendReceiveResults.Success, hmi.SendReceive(10, new HMIMessage { DataField = new byte[] { 0 } }, new HMIMessage(), 5000));
            Assert.True(watch.ElapsedMilliseconds < 1000);
            Assert.Equal(0, hmi.GetMode());
            foreach (string thread in new[] { "m_transmitterThread", "m_receiverThread" })
                Assert.False(((Thread)typeof(HMIMain).GetField(thread, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hmi)).IsAlive);
        }

        [Fact]
        public void HmiStaysOnlineOverKeepAliveAndCloseEndsTheLink()
        {
            Thread.Sleep(3000);
            Assert.Equal(1, m_hmi.GetMode());
            Assert.Equal(1, m_drive.Hosts);
            m_hmi.Close();
            AssertClosed(m_hmi);
            Assert.True(WaitFor(() => m_drive.Hosts == 0));
        }

        [Fact]
        public void GetDeviceDataReturnsTheDriveIdentification()
        {
            List<byte> data;
            Assert.True(new ExternalMessageInterface2(m_hmi).GetDeviceData(2, out data));
            Assert.Equal(130, data.Count);
            Assert.Equal(7, (data[4] << 8) + data[5]);
            Assert.Equal("M1234", Encoding.ASCII.GetString(data.GetRange(34, 20).ToArray()).TrimEnd('\0'));
        }

        [Fact]
        public void GetVariablesReturnsTheValueLastWritten()
        {
            ExternalMessageInterface2 emi = new ExternalMessageInterface2(m_hmi);
            List<clsMtr> mtrs = new List<clsMtr> { new clsMtr(301, 80, 7) };
            List<IECDataTypes> types;
            List<byte[]> values;
            Assert.True(emi.GetVariables(mtrs, out types, out values));
            Assert.Equal("Pump drive", Encoding.UTF8.GetString(values[0]));

            Assert.True(emi.WriteVariable(0x1F, 0, Encoding.UTF8.GetBytes("Fan drive")));
            Assert.True(emi.GetVariables(mtrs, out types, out values));
            Assert.Equal("Fan drive", Encoding.UTF8.GetString(values[0]));

            Assert.True(emi.SetVariablesAsString(mtrs, new List<string> { "Belt drive" }));
            Assert.True(emi.GetVariables(mtrs, out types, out values));
            Assert.Equal("Belt drive", Encoding.UTF8.GetString(values[0]));
        }

        [Fact]
        public void FileOverSeveralChunksRoundTripsIsListedAndDeleted()
        {
            byte[] content = new byte[600];
            for (int i = 0; i < content.Length; i++)
                content[i] = (byte)(i * 13);
            FileActions files = new FileActions(new ExternalMessageInterface2(m_hmi));
            Assert.True(files.SendFile("/blob.bin", content));
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(m_folder, "blob.bin")));
            byte[] back;
            Assert.True(files.GetFile("/blob.bin", out back));
            Assert.Equal(content, back);
            List<string> list = null;
            Assert.True(files.GetDirList("/", ref list));
            Assert.Contains(list, line => line.StartsWith("blob.bin "));
            Assert.True(files.DeleteFile("/blob.bin"));
            Assert.False(File.Exists(Path.Combine(m_folder, "blob.bin")));
            Assert.False(files.DeleteFile("/blob.bin"));
        }

        [Fact]
        public void DeleteByTypeAndDeleteFolderRemoveWhatTheyName()
        {
            FileActions files = new FileActions(new ExternalMessageInterface2(m_hmi));
            Assert.True(files.MakeDirectory("/app"));
            Assert.True(files.MakeDirectory("/app/sub"));
            Assert.True(files.SendFile("/app/sub/a.txt", new byte[] { 1, 2, 3 }));
            Assert.True(files.SendFile("/app/b.txt", new byte[] { 4 }));
            Assert.True(files.SendFile("/app/c.log", new byte[] { 5 }));
            Assert.True(files.DeleteFile("/app/*.log"));
            Assert.False(File.Exists(Path.Combine(m_folder, "app", "c.log")));
            Assert.True(File.Exists(Path.Combine(m_folder, "app", "b.txt")));
            Assert.True(files.DeleteFolder("/app"));
            Assert.False(Directory.Exists(Path.Combine(m_folder, "app")));
        }

        // A link that keeps the data of the last IO write (after slot, table, command, entry) and answers reads with it
        private class IOTableLink : ICommunication
        {
            private byte[] m_value = new byte[0];

            public int SendReceive(int MsgObject, IProtocolMessage outMessage, IProtocolMessage inMessage, int waittimeInMs)
            {
                inMessage.DataField = new byte[] { 0 }.Concat(m_value).ToArray();
                return (int)SendReceiveResults.Success;
            }

            public int SendWriteWithResponse(int MsgObject, IProtocolMessage outMessage, IProtocolMessage inMessage, int waittimeInMs)
            {
                m_value = outMessage.DataField.Skip(4).ToArray();
                inMessage.DataField = new byte[] { 0 };
                return (int)SendReceiveResults.Success;
            }

            public int SendWrite(int MsgObject, IProtocolMessage outMessage) { return (int)SendReceiveResults.Success; }
        }

        [Fact]
        public void IOValueReadsBackAsWritten()
        {
            ExternalMessageInterface2 emi = new ExternalMessageInterface2(new IOTableLink());
            int data;
            Assert.True(emi.WriteIOValue(E_SlotNum.SLOT_A, E_IOTableNum.INPUT_ANALOG_MODE, 2, 3));
            Assert.True(emi.ReadIOValue(E_SlotNum.SLOT_A, E_IOTableNum.INPUT_ANALOG_MODE, 2, out data));
            Assert.Equal(3, data);
        }

        [Fact]
        public void UnansweredRequestEndsWithTimeoutAndTheErrorEventSaysSo()
        {
            HMIMessage request = new HMIMessage { DataField = new byte[] { 0x14, 0, 1, 0, 1 } };
            Assert.Equal((int)SendReceiveResults.Timeout, m_hmi.SendReceive(11, request, new HMIMessage(), 300));
            ExternalMessageInterface emi = new ExternalMessageInterface(m_hmi) { TimeoutInMs = 300 };
            List<string> errors = new List<string>();
            emi.ErrorReceivedEvent += (sender, message, type) => errors.Add(type + ": " + message);
            byte iecType = 0;
            byte[] value = null;
            Assert.False(emi.ReadVariable(0x14, 1, 1, ref iecType, ref value));
            Assert.Equal(new[] { "Error: Communication timeout." }, errors);
            Assert.False(new ExternalMessageInterface2(m_hmi) { TimeoutInMs = 300 }.ResetFC());
        }
    }
}
