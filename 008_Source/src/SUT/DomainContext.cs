using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using CommInterfaces;
using EMI;
using FileHandler;
using HMI;
using Serial;
using TcpIp;

namespace App
{
    /// <summary>
    /// The transfer of an update package (.vcx) to a drive: open the package, choose the link, confirm the
    /// modules, then send their files on a background thread, which the progress page polls
    /// </summary>
    public class DomainContext
    {
        /// <summary>
        /// Serial ports and baud rates offered by the port page, and the serial link's settings
        /// </summary>
        public SerialPortSettings _scanFile = new SerialPortSettings();

        private ConnectionSettings _settings = new ConnectionSettings();
        private LoadRequest _configuration;
        private List<ConfigNode> _nodes = new List<ConfigNode>();
        private TransferProgress _progress = new TransferProgress();
        private Thread _worker;
        private bool _debug;
        private volatile bool _stop;
        private volatile bool _isRunning;
        private volatile bool _hasTransferStarted;
        private volatile bool _succeeded;
        private long _currentDataSize;
        private long _targetDataSize;
        private string _overallStatusText = string.Empty;
        private string _errorMessage = string.Empty;
        private string _summary = string.Empty;
        private string _linkError = string.Empty;

        #region Package
        /// <summary>
        /// Opens the package chosen on the start page
        /// </summary>
        public bool OpenVcx(string path)
        {
            try
            {
                Import(path);
                return true;
            }
            catch (Exception e)
            {
                Logger.Record(new LogEntry(string.Concat("Failed to open ", path, ": ", e.Message), LogEntry.EventType.Error));
                return false;
            }
        }

        /// <summary>
        /// Reads the package: each module folder with a content VDB (tables FILES, COMPONENTS, DEFS) becomes a node
        /// holding its files, each sent to the folder that its FILES row (PATH) names under the module's ROUTE
        /// </summary>
        public void Import(string path)
        {
            VCG package = new VCG(path);
            LoadRequest request = new LoadRequest();
            Dictionary<string, ContentVDB> contents = new Dictionary<string, ContentVDB>();
            List<Component> components = new List<Component>();
            foreach (KeyValuePair<string, Dictionary<string, VFile>> folder in package.Files)
            {
                foreach (VFile file in folder.Value.Values)
                {
                    if (file is VDBFile && ((VDBFile)file).FileContent.Tables.Contains("FILES"))
                    {
                        contents[folder.Key] = new ContentVDB((VDBFile)file);
                        components.AddRange(contents[folder.Key].Packages);
                    }
                }
            }
            Zip zip = new Zip();
            foreach (KeyValuePair<string, ContentVDB> module in contents)
            {
                Component component = components.Find(delegate (Component c) { return c.Path == module.Key; });
                ConfigNode node = new ConfigNode(module.Key, module.Value, component != null && !component.Optional);
                foreach (ContentFile file in module.Value.Files)
                {
                    byte[] data;
                    if (!zip.GetFileFromZip(path, string.Concat(module.Key, "/", file.Name), out data))
                    {
                        throw new Exception(string.Concat("File ", file.Name, " of module ", module.Key, " is not in the package."));
                    }
                    string folder = PathParser.ParsePath(module.Value.Route, file.Path).TrimEnd('/');
                    node.AddElement(new ModuleItem(file.Name, string.Concat(folder, "/", file.Name), data));
                }
                request.Root.AddElement(node);
                request.Nodes.Add(node);
            }
            if (request.Nodes.Count == 0)
            {
                throw new Exception("The package holds no module with a FILES table.");
            }
            _configuration = request;
        }

        /// <summary>
        /// Takes the debug flag for the transfer; the link can be made once an interface is chosen
        /// </summary>
        public bool Configure(bool debug, bool autoScan)
        {
            _debug = debug;
            if (string.IsNullOrEmpty(_settings.Interface))
            {
                Logger.Record(new LogEntry("No interface chosen.", LogEntry.EventType.Warning));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The confirmed nodes: their checked ones are sent, on a background thread
        /// </summary>
        public void SetNodes(IEnumerable<ConfigNode> nodes)
        {
            Reset();
            _nodes = new List<ConfigNode>();
            _targetDataSize = 0;
            foreach (ConfigNode node in nodes)
            {
                if (node.IsChecked)
                {
                    _nodes.Add(node);
                    foreach (ModuleItem item in node.Children)
                    {
                        _targetDataSize += item.Data.Length;
                    }
                }
            }
            _isRunning = true;
            _worker = new Thread(Transfer);
            _worker.Name = "Transfer";
            _worker.IsBackground = true;
            _worker.Start();
        }

        /// <summary>
        /// Back on the start page: the package is opened again from there
        /// </summary>
        public void ProcessIntroEvent()
        {
            _configuration = null;
        }
        #endregion

        #region Transfer
        private void Transfer()
        {
            HMIMain hmi = null;
            try
            {
                if (_settings.Comment != string.Empty)
                {
                    Logger.Dispatch(new LogEntry(_settings.Comment, LogEntry.EventType.Message));
                }
                _overallStatusText = string.Concat("Connecting to ", TargetName);
                _progress.FolderBusy = true;
                _progress.FileBusy = true;
                hmi = new HMIMain(OpenLink());
                if (_debug)
                {
                    hmi.DebugInfoEvent += delegate (object sender, string info) { Logger.Dispatch(new LogEntry(info, LogEntry.EventType.SessionDebug)); };
                }
                for (int waited = 0; hmi.GetMode() != 1; waited += 10)
                {
                    if (waited >= _settings.Timeout || _stop)
                    {
                        throw new Exception(string.Concat("The drive at ", TargetName, " does not answer."));
                    }
                    Thread.Sleep(10);
                }
                ExternalMessageInterface emi = new ExternalMessageInterface(hmi);
                emi.TimeoutInMs = (int)_settings.Timeout;
                emi.ErrorReceivedEvent += delegate (object sender, string message, ExternalMessageInterface.EMIErrorType type) { _linkError = message; };
                FileActions files = new FileActions(emi);
                _hasTransferStarted = true;
                _overallStatusText = string.Concat("Sending to ", TargetName);
                for (int i = 0; i < _nodes.Count; i++)
                {
                    _progress.FolderText = string.Concat(_nodes[i].Name, " (", i + 1, "/", _nodes.Count, ")");
                    _progress.FolderMaximum = _nodes[i].Children.Count;
                    _progress.FolderValue = 0;
                    foreach (ModuleItem item in _nodes[i].Children)
                    {
                        if (_stop)
                        {
                            throw new Exception("The transfer was stopped.");
                        }
                        SendFile(files, item);
                        _progress.FolderValue++;
                    }
                }
                _succeeded = true;
                _overallStatusText = "Transfer finished";
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;
                _overallStatusText = "Transfer failed";
                Logger.Dispatch(new LogEntry(string.Concat("Transfer to ", TargetName, " failed: ", e.Message), LogEntry.EventType.Error));
            }
            finally
            {
                if (hmi != null)
                {
                    hmi.Close();
                }
                _progress.FolderBusy = false;
                _progress.FileBusy = false;
                _isRunning = false;
            }
        }

        private IDataLinkLayer OpenLink()
        {
            IPAddress address;
            if (IPAddress.TryParse(_settings.Interface, out address))
            {
                return new TCPComm(new TCPCommSettings(_settings.Interface, (int)_settings.Port, 512, 2));
            }
            _scanFile.PortName = _settings.Interface;
            _scanFile.BaudRate = _settings.Channel != 0 ? _settings.Channel : (int)_settings.BaudRate;
            return new SerialComm(_scanFile);
        }

        /// <summary>
        /// Sends a file (trying again Retries times), after making the folders of its path on the drive
        /// </summary>
        private void SendFile(FileActions files, ModuleItem item)
        {
            _progress.FileText = item.Path;
            _progress.FileMaximum = item.Data.Length;
            _progress.FileValue = 0;
            string folder = string.Empty;
            string[] parts = item.Path.Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (parts[i] != string.Empty)
                {
                    folder = string.Concat(folder, "/", parts[i]);
                    files.MakeDirectory(folder);
                }
            }
            _linkError = string.Empty;
            bool sent = files.SendFile(item.Path, item.Data);
            for (int attempt = 0; !sent && attempt < _settings.Retries; attempt++)
            {
                sent = files.SendFile(item.Path, item.Data);
            }
            if (!sent)
            {
                throw new Exception(string.Concat("Sending ", item.Path, " failed. ", _linkError));
            }
            _progress.FileValue = item.Data.Length;
            _currentDataSize += item.Data.Length;
        }

        /// <summary>
        /// Called by the progress page once the transfer has ended
        /// </summary>
        public void Finish()
        {
            if (_worker != null)
            {
                _worker.Join();
                _worker = null;
            }
            if (_succeeded)
            {
                _summary = string.Concat(_nodes.Count, " modules (", _currentDataSize, " bytes) sent to ", TargetName, ".");
            }
            else
            {
                _summary = string.Concat("Transfer to ", TargetName, " failed: ", _errorMessage);
            }
        }

        /// <summary>
        /// Clears the state of the last transfer
        /// </summary>
        public void Reset()
        {
            _progress = new TransferProgress();
            _currentDataSize = 0;
            _hasTransferStarted = false;
            _succeeded = false;
            _stop = false;
            _errorMessage = string.Empty;
            _overallStatusText = string.Empty;
        }

        /// <summary>
        /// At exit: stops a running transfer after the file being sent
        /// </summary>
        public void Shutdown()
        {
            _stop = true;
            if (_worker != null)
            {
                _worker.Join();
            }
        }
        #endregion

        #region Properties
        public ConnectionSettings Settings
        {
            get { return _settings; }
        }

        public LoadRequest Configuration
        {
            get { return _configuration; }
        }

        public TransferProgress Progress
        {
            get { return _progress; }
        }

        public long CurrentDataSize
        {
            get { return _currentDataSize; }
        }

        public long TargetDataSize
        {
            get { return _targetDataSize; }
        }

        public string TargetName
        {
            get { return _settings.Interface; }
        }

        public string OverallStatusText
        {
            get { return _overallStatusText; }
        }

        public bool HasTransferStarted
        {
            get { return _hasTransferStarted; }
        }

        public bool IsRunning
        {
            get { return _isRunning; }
        }

        public bool IsBusy
        {
            get { return _isRunning; }
        }

        public bool Succeeded
        {
            get { return _succeeded; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }

        public string Summary
        {
            get { return _summary; }
        }
        #endregion
    }
}
