// Stand-in for a drive: the device that the program reaches by HMI frames over TCP (012 TCPComm, port 65381) or a
// serial line (003 SerialComm), asks through EMI (011) for its identification (object 10), its variables (object 105;
// written by 105 and 11) and its files (object 101), and finds with the configurator's network scan (010). It frames with its own code,
// written from the HMI protocol, not with the program's classes, so that a fault in the program's framing shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DriveStandIn
{
    /// <summary>
    /// What the drive is and where it listens (read from a settings file by Load)
    /// </summary>
    public class DriveSettings
    {
        public string Address = "127.0.0.1";   // address of the HMI link (TCP) and of the configurator scan (UDP)
        public int Port = 65381;               // port of both; 0 = any free port (Drive.Port tells which)
        public string SerialPort = "";         // a serial line to serve as well (e.g. one end of a socat pty pair)
        public string Folder = "drive-files";  // the drive's files
        public string MCode = "MSTANDIN";
        public int DeviceType = 1;
        public string SerialNumber = "SN0001";
        public string Brand = "PELDEBEX";
        public string MAC = "02:00:00:00:00:01";
        public Dictionary<string, string> Variables = new Dictionary<string, string>(); // "module/table/row" -> value

        /// <summary>
        /// Reads "key = value" lines; a variable is "Variable module/table/row = value"
        /// </summary>
        public static DriveSettings Load(string file)
        {
            DriveSettings settings = new DriveSettings();
            foreach (string line in File.ReadAllLines(file))
            {
                int split = line.IndexOf('=');
                if (line.TrimStart().StartsWith("#") || split < 0)
                    continue;
                string key = line.Substring(0, split).Trim();
                string value = line.Substring(split + 1).Trim();
                if (key.StartsWith("Variable "))
                    settings.Variables[key.Substring(9).Trim()] = value;
                else if (key == "Port" || key == "DeviceType")
                    typeof(DriveSettings).GetField(key).SetValue(settings, int.Parse(value));
                else
                    typeof(DriveSettings).GetField(key).SetValue(settings, value);
            }
            return settings;
        }
    }

    /// <summary>
    /// The drive: Start it, Stop it
    /// </summary>
    public class Drive
    {
        private const byte DLE = 0x10, STX = 0x02, ETX = 0x03, ETB = 0x17, ACK = 0x06, NAK = 0x15;
        private const int MaxBlock = 512;

        private class Link
        {
            public Stream Stream;
            public byte Sequence;                        // 2-bit counter of the frames sent
            public int HostSequence = -1;                // 2-bit counter of the last frame received
            public DateTime Heard = DateTime.MinValue;   // when the host was last heard
            public DateTime Sent = DateTime.MinValue;    // when the drive last wrote to the host
            public List<byte> Message;                   // blocks of the message being received
            public byte Operator, Object, Block;
            public volatile bool Closed;
        }

        private readonly DriveSettings m_settings;
        private readonly string m_folder;
        private readonly List<Link> m_links = new List<Link>();
        private readonly Dictionary<byte, FileStream> m_files = new Dictionary<byte, FileStream>();
        private byte m_nextHandle = 1;
        private TcpListener m_listener;
        private UdpClient m_scan;
        private volatile bool m_stopped;

        /// <summary>
        /// Port of the HMI link (and of the configurator scan)
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Number of open links to hosts
        /// </summary>
        public int Hosts
        {
            get { lock (m_links) return m_links.FindAll(link => !link.Closed).Count; }
        }

        private Drive(DriveSettings settings)
        {
            m_settings = settings;
            m_folder = Path.GetFullPath(settings.Folder);
            Directory.CreateDirectory(m_folder);
        }

        /// <summary>
        /// Starts a drive that listens at settings.Address:settings.Port (and on settings.SerialPort, if named)
        /// </summary>
        public static Drive Start(DriveSettings settings)
        {
            Drive drive = new Drive(settings);
            IPAddress address = IPAddress.Parse(settings.Address);
            drive.m_listener = new TcpListener(address, settings.Port);
            drive.m_listener.Start();
            drive.Port = ((IPEndPoint)drive.m_listener.LocalEndpoint).Port;
            drive.m_scan = new UdpClient(new IPEndPoint(address, drive.Port));
            Run(drive.Accept);
            Run(drive.AnswerScans);
            if (settings.SerialPort != "")
                drive.Serve(new FileStream(settings.SerialPort, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1));
            return drive;
        }

        /// <summary>
        /// Closes the links and the files
        /// </summary>
        public void Stop()
        {
            m_stopped = true;
            m_listener.Stop();
            m_scan.Close();
            lock (m_links)
                foreach (Link link in m_links)
                    link.Stream.Dispose();
            lock (m_files)
                foreach (FileStream file in m_files.Values)
                    file.Dispose();
        }

        private static void Run(ThreadStart job)
        {
            new Thread(job) { IsBackground = true }.Start();
        }

        private void Accept()
        {
            try
            {
                while (!m_stopped)
                {
                    TcpClient client = m_listener.AcceptTcpClient();
                    client.NoDelay = true;
                    Serve(client.GetStream());
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        // Answers the configurator's scan request (stubs/ConfiguratorClient) with IP, MAC and brand (NUL-ended)
        private void AnswerScans()
        {
            try
            {
                while (!m_stopped)
                {
                    IPEndPoint host = new IPEndPoint(IPAddress.Any, 0);
                    m_scan.Receive(ref host);
                    List<byte> answer = new List<byte>(IPAddress.Parse(m_settings.Address).GetAddressBytes());
                    foreach (string part in m_settings.MAC.Split(':', '-'))
                        answer.Add(Convert.ToByte(part, 16));
                    answer.AddRange(Encoding.ASCII.GetBytes(m_settings.Brand + "\0"));
                    m_scan.Send(answer.ToArray(), answer.Count, host);
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(Stream stream)
        {
            Link link = new Link { Stream = stream };
            lock (m_links)
                m_links.Add(link);
            Run(() => Receive(link));
            Run(() => CallHost(link));
        }

        // While the host is not heard, call it with NULL-M frames (the host's autobaud on a serial line; on TCP the
        // drive speaks first). Once online the host sends a NULL every 2 s, which the drive ACKs, and the drive keeps
        // the link alive from its side too: a NULL-M after a second without frames to the host.
        private void CallHost(Link link)
        {
            while (!m_stopped && !link.Closed)
            {
                if (DateTime.UtcNow - link.Heard > TimeSpan.FromMilliseconds(2500) || DateTime.UtcNow - link.Sent > TimeSpan.FromSeconds(1))
                    SendFrame(link, new List<byte> { (byte)(0x84 | NextSequence(link)), 0x00, 0x00 }, true);
                Thread.Sleep(200);
            }
        }

        private void Receive(Link link)
        {
            byte[] buffer = new byte[1024];
            List<byte> line = new List<byte>();
            try
            {
                int count;
                while (!m_stopped && (count = link.Stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                        line.Add(buffer[i]);
                    byte control;
                    List<byte> body;
                    bool last, good;
                    while (NextFrame(line, out control, out body, out last, out good))
                        FrameReceived(link, control, body, last, good);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            link.Closed = true;
        }

        // Takes the next frame off the line: control ACK/NAK, or STX with the frame's body (operator, object,
        // data, DLEs undoubled), whether it ends the message (ETX) and whether its checksum is right; 0 for a broken frame
        private static bool NextFrame(List<byte> line, out byte control, out List<byte> body, out bool last, out bool good)
        {
            control = 0;
            body = new List<byte>();
            last = good = false;
            while (line.Count > 0 && line[0] != DLE)
                line.RemoveAt(0);
            if (line.Count < 2)
                return false;
            if (line[1] != STX)
            {
                control = line[1];
                line.RemoveRange(0, 2);
                return true;
            }
            for (int i = 2; i + 1 < line.Count; i++)
            {
                if (line[i] != DLE)
                {
                    body.Add(line[i]);
                    continue;
                }
                if (line[i + 1] == DLE)
                {
                    body.Add(DLE);
                    i++;
                    continue;
                }
                if (line[i + 1] != ETX && line[i + 1] != ETB)
                {
                    line.RemoveRange(0, i);
                    return true;
                }
                if (i + 2 >= line.Count)
                    return false;
                control = STX;
                last = line[i + 1] == ETX;
                good = body.Count >= 2 && Checksum(body) == line[i + 2];
                line.RemoveRange(0, i + 3);
                return true;
            }
            return false;
        }

        private static byte Checksum(List<byte> body)
        {
            int sum = 0;
            foreach (byte b in body)
                sum += b;
            return (byte)(sum ^ 0xFF);
        }

        private void FrameReceived(Link link, byte control, List<byte> body, bool last, bool good)
        {
            link.Heard = DateTime.UtcNow;
            if (control != STX)
            {
                if (control == 0)
                    Write(link, new byte[] { DLE, NAK });
                return;                                  // ACK, NAK: the drive does not resend
            }
            if (!good)
            {
                Write(link, new byte[] { DLE, NAK });
                return;
            }
            Write(link, new byte[] { DLE, ACK });
            byte op = body[0];
            if ((op & 0x04) != 0)
            {
                if ((op & 0x03) == link.HostSequence)
                    return;                              // a frame resent after a lost ACK
                link.HostSequence = op & 0x03;
            }
            if ((op & 0xF0) == 0x80 && body[1] == 0 && body.Count <= 3)
                return;                                  // NULL-M, NULL-NX
            if ((op & 0xF0) != 0)
            {
                link.Message = new List<byte>();
                link.Operator = (byte)(op & 0xF0);
                link.Object = body[1];
                link.Block = 1;
            }
            else if (link.Message == null || body[1] != link.Block++)
            {
                link.Message = null;                     // block out of order: the message is lost
                return;
            }
            link.Message.AddRange(body.GetRange(2, body.Count - 2));
            if (!last)
                return;
            byte[] answer;
            lock (m_files)
                answer = Answer(link.Operator, link.Object, link.Message.ToArray());
            link.Message = null;
            if (answer != null)
                SendMessage(link, link.Object, answer);
        }

        private byte NextSequence(Link link)
        {
            lock (link)
                return link.Sequence = (byte)((link.Sequence + 1) & 0x03);
        }

        private void SendMessage(Link link, byte obj, byte[] data)
        {
            int blocks = Math.Max(1, (data.Length + MaxBlock - 1) / MaxBlock);
            for (int block = 0; block < blocks; block++)
            {
                List<byte> body = new List<byte>();
                body.Add((byte)((block == 0 ? 0xC0 : 0x00) | 0x04 | NextSequence(link)));
                body.Add(block == 0 ? obj : (byte)block);
                for (int i = block * MaxBlock; i < data.Length && i < (block + 1) * MaxBlock; i++)
                    body.Add(data[i]);
                SendFrame(link, body, block == blocks - 1);
            }
        }

        private void SendFrame(Link link, List<byte> body, bool last)
        {
            List<byte> frame = new List<byte> { DLE, STX };
            foreach (byte b in body)
            {
                frame.Add(b);
                if (b == DLE)
                    frame.Add(DLE);
            }
            frame.Add(DLE);
            frame.Add(last ? ETX : ETB);
            frame.Add(Checksum(body));
            Write(link, frame.ToArray());
        }

        private void Write(Link link, byte[] bytes)
        {
            try
            {
                lock (link)
                {
                    link.Stream.Write(bytes, 0, bytes.Length);
                    link.Stream.Flush();
                    link.Sent = DateTime.UtcNow;
                }
            }
            catch (IOException) { link.Closed = true; }
            catch (ObjectDisposedException) { link.Closed = true; }
        }

        // Answers a request; null leaves it unanswered (objects and commands that the drive does not know, writes)
        private byte[] Answer(byte op, byte obj, byte[] request)
        {
            switch (obj)
            {
                case 10:
                    return request.Length >= 4 && request[1] == 0x06 ? Identification(request[3]) : null;
                case 11:                                 // write (WriteVariable): command, u16 index, value
                    if (op == 0x80 && request.Length >= 3)
                        WriteVariable((request[1] << 8) + request[2], Encoding.UTF8.GetString(request, 3, request.Length - 3));
                    return null;
                case 105:
                    if (request.Length >= 7 && request[0] == 0x0A)
                        return SetVariables(request);
                    return request.Length >= 9 && request[0] == 0x09 ? Variables(request) : null;
                case 101:
                    return request.Length >= 2 ? Files(request) : null;
            }
            return null;
        }

        // Device data: status, size, then (device 2) the identification structure, u16 big endian
        private byte[] Identification(byte device)
        {
            List<byte> answer = new List<byte> { 0x00, 0x00 };
            if (device != 2)
                return answer.ToArray();
            answer[1] = 128;
            AddU16(answer, 0);                           // PropertiesType
            AddU16(answer, m_settings.DeviceType);
            AddText(answer, m_settings.SerialNumber, 20);
            AddText(answer, "", 8);                      // TestDate
            AddText(answer, m_settings.MCode, 20);
            answer.AddRange(new byte[128 - 52]);         // CC_id, VB_id, VS_id, revisions, ExtraDataRev, CheckSum, ExtraData
            return answer.ToArray();
        }

        // Values of variables (command 9), each as a STRING[len]: status, then size, type, bytes per variable
        private byte[] Variables(byte[] request)
        {
            List<byte> answer = new List<byte> { 0x00 };
            for (int i = 9; i + 6 <= request.Length; i += 6)
            {
                string key = VariableKey(request, i);
                string value;
                if (!m_settings.Variables.TryGetValue(key, out value))
                    return new byte[] { 0xFF };          // ERR_ERROR
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                AddU16(answer, bytes.Length);
                AddU16(answer, 800 + bytes.Length);
                answer.AddRange(bytes);
            }
            return answer.ToArray();
        }

        // "module/table/row" of the MTR (u16 each, big endian) at request[i]
        private static string VariableKey(byte[] request, int i)
        {
            return ((request[i] << 8) + request[i + 1]) + "/" + ((request[i + 2] << 8) + request[i + 3]) + "/" + ((request[i + 4] << 8) + request[i + 5]);
        }

        // The variable at index, in the order of the settings, takes the value
        private void WriteVariable(int index, string value)
        {
            List<string> keys = new List<string>(m_settings.Variables.Keys);
            if (index < keys.Count)
                m_settings.Variables[keys[index]] = value;
        }

        // Values as strings (command 10): the number of entries (u32), then per entry module, table, row (u16 each) and a
        // NUL-ended value; status
        private byte[] SetVariables(byte[] request)
        {
            int entries = (request[3] << 24) + (request[4] << 16) + (request[5] << 8) + request[6];
            for (int i = 7; entries-- > 0 && i + 6 < request.Length; )
            {
                string key = VariableKey(request, i);
                int end = Array.IndexOf(request, (byte)0, i + 6);
                if (end < 0 || !m_settings.Variables.ContainsKey(key))
                    return new byte[] { 0xFF };          // ERR_ERROR
                m_settings.Variables[key] = Encoding.Latin1.GetString(request, i + 6, end - i - 6);
                i = end + 1;
            }
            return new byte[] { 0x00 };
        }

        // File commands: echoed command, status (0 OK, 1 failed, 5 end of file / of the listing), data
        private byte[] Files(byte[] request)
        {
            byte command = request[0];
            byte[] failed = { command, 1, 0, 0, 0, 0, 0, 0 };  // long enough for the fields that callers read first
            FileStream file;
            try
            {
                switch (command)
                {
                    case 0x01:                           // open: mode 0 create, 1 read, 2 create/append
                        {
                            string path = LocalPath(request, 2);
                            file = request[1] == 1 ? File.OpenRead(path)
                                : new FileStream(path, request[1] == 0 ? FileMode.Create : FileMode.OpenOrCreate);
                            byte handle = m_nextHandle++;
                            if (m_nextHandle == 0)
                                m_nextHandle = 1;
                            m_files[handle] = file;
                            return new byte[] { command, 0, handle };
                        }
                    case 0x02:                           // close
                        if (!m_files.TryGetValue(request[1], out file))
                            return failed;
                        file.Dispose();
                        m_files.Remove(request[1]);
                        return new byte[] { command, 0 };
                    case 0x03:                           // read: handle, u16 length, u32 offset
                    case 0x04:                           // write: handle, u16 length, u32 offset, data
                        {
                            int length = (request[2] << 8) + request[3];
                            long offset = ((long)request[4] << 24) + (request[5] << 16) + (request[6] << 8) + request[7];
                            if (!m_files.TryGetValue(request[1], out file))
                                return failed;
                            List<byte> answer = new List<byte> { command, 0 };
                            if (command == 0x03)
                                answer.AddRange(new byte[] { 0, 0, request[4], request[5], request[6], request[7] });
                            file.Position = offset;
                            if (command == 0x04)
                            {
                                file.Write(request, 8, length);
                                return answer.ToArray();
                            }
                            if (offset >= file.Length)
                            {
                                answer[1] = 5;
                                return answer.ToArray();
                            }
                            byte[] bytes = new byte[Math.Min(length, file.Length - offset)];
                            file.ReadExactly(bytes);
                            answer[2] = (byte)(bytes.Length >> 8);
                            answer[3] = (byte)bytes.Length;
                            answer.AddRange(bytes);
                            return answer.ToArray();
                        }
                    case 0x05:                           // delete
                        {
                            string path = LocalPath(request, 1);
                            if (!File.Exists(path))
                                return failed;
                            File.Delete(path);
                            return new byte[] { command, 0 };
                        }
                    case 0x08:                           // directory list: u16 entry, directory
                        {
                            string path = LocalPath(request, 3);
                            int entry = (request[1] << 8) + request[2];
                            if (!Directory.Exists(path))
                                return failed;
                            List<string> lines = new List<string> { ".", ".." };
                            foreach (string dir in Directory.GetDirectories(path))
                                lines.Add(Path.GetFileName(dir).PadRight(28) + " <DIR>");
                            foreach (string name in Directory.GetFiles(path))
                                lines.Add(Path.GetFileName(name).PadRight(28) + " " + new FileInfo(name).Length);
                            if (entry >= lines.Count)
                                return new byte[] { command, 5 };
                            List<byte> answer = new List<byte> { command, 0 };
                            answer.AddRange(Encoding.Latin1.GetBytes(lines[entry]));
                            return answer.ToArray();
                        }
                    case 0x0C:                           // make directory
                        {
                            string path = LocalPath(request, 1);
                            if (Directory.Exists(path) || File.Exists(path))
                                return failed;
                            Directory.CreateDirectory(path);
                            return new byte[] { command, 0 };
                        }
                    case 0x0D:                           // remove directory (empty)
                        Directory.Delete(LocalPath(request, 1));
                        return new byte[] { command, 0 };
                }
            }
            catch (Exception)
            {
                return failed;
            }
            return null;
        }

        // The NUL-ended name at request[start], as a path in the drive's folder
        private string LocalPath(byte[] request, int start)
        {
            int end = Array.IndexOf(request, (byte)0, start);
            string name = Encoding.Latin1.GetString(request, start, (end < 0 ? request.Length : end) - start);
            return Path.Combine(m_folder, name.Replace('\\', '/').TrimStart('/'));
        }

        private static void AddU16(List<byte> list, int value)
        {
            list.Add((byte)(value >> 8));
            list.Add((byte)value);
        }

        private static void AddText(List<byte> list, string text, int size)
        {
            byte[] bytes = new byte[size];
            Encoding.ASCII.GetBytes(text, 0, Math.Min(text.Length, size), bytes, 0);
            list.AddRange(bytes);
        }
    }
}
