using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;
using ToolUpdater;

namespace App.Setup
{
    /// <summary>
    /// Steps of an update, shown by the setup window
    /// </summary>
    public enum SlotKind
    {
        CheckingForUpdate,
        UpdateAvailable,
        UpToDate,
        Downloading,
        ReadyToInstall,
        Installing,
        Finished,
        Failed
    }

    /// <summary>
    /// The update offered at the update source:
    /// &lt;Update Version="1.2.0.0" File="Setup.exe" Size="bytes"&gt;&lt;Changes&gt;text&lt;/Changes&gt;&lt;/Update&gt;
    /// </summary>
    public class UpdateInfo
    {
        private long size;

        public UpdateInfo(XmlElement update, Uri source)
        {
            Version = update.GetAttribute("Version");
            Changes = update.SelectSingleNode("Changes")?.InnerText;
            Location = new Uri(source, update.GetAttribute("File"));
            size = long.Parse(update.GetAttribute("Size"));
        }

        public string Version { get; private set; }
        public string Changes { get; private set; }
        public Uri Location { get; private set; }

        public long GetUpdateSize()
        {
            return size;
        }
    }

    /// <summary>
    /// Runs an update: setting State to CheckingForUpdate, Downloading or Installing starts that step,
    /// which moves State on when it ends
    /// </summary>
    public class UpdateDownloader
    {
        private Settings m_settings;
        private volatile SlotKind m_state;
        private string m_fileName;

        public UpdateDownloader(Settings settings)
        {
            m_settings = settings;
        }

        public UpdateInfo AvailableUpdate { get; private set; }
        public double BytesDownloaded { get; private set; }
        public double TotalBytes { get; private set; }
        public double ProgressStart { get { return 0; } }
        public string ErrorMessage { get; private set; }

        public SlotKind State
        {
            get { return m_state; }
            set
            {
                m_state = value;
                switch (value)
                {
                    case SlotKind.CheckingForUpdate:
                        ThreadPool.QueueUserWorkItem(delegate { Run(CheckForUpdate); });
                        break;
                    case SlotKind.Downloading:
                        Run(Download);
                        break;
                    case SlotKind.Installing:
                        Run(Install);
                        break;
                }
            }
        }

        private void Run(ThreadStart step)
        {
            try
            {
                step();
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        private void Fail(Exception ex)
        {
            ErrorMessage = ex.Message;
            m_state = SlotKind.Failed;
        }

        /// <summary>
        /// Read the update information at the URL of the settings and compare its version with ours
        /// </summary>
        private void CheckForUpdate()
        {
            Uri source = new Uri(m_settings.URL);
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            using (WebClient client = new WebClient())
            {
                doc.LoadXml(client.DownloadString(source));
            }
            AvailableUpdate = new UpdateInfo(doc.DocumentElement, source);
            m_state = new Version(AvailableUpdate.Version) > new Version(m_settings.Version) ? SlotKind.UpdateAvailable : SlotKind.UpToDate;
        }

        /// <summary>
        /// Download the offered file to the temporary folder
        /// </summary>
        private void Download()
        {
            m_fileName = Path.Combine(Path.GetTempPath(), Path.GetFileName(AvailableUpdate.Location.LocalPath));
            TotalBytes = AvailableUpdate.GetUpdateSize();
            WebClient client = new WebClient();
            client.DownloadProgressChanged += delegate(object sender, DownloadProgressChangedEventArgs e) { BytesDownloaded = e.BytesReceived; };
            client.DownloadFileCompleted += delegate(object sender, AsyncCompletedEventArgs e)
            {
                client.Dispose();
                if (e.Error != null)
                {
                    Fail(e.Error);
                }
                else
                {
                    m_state = SlotKind.ReadyToInstall;
                }
            };
            client.DownloadFileAsync(AvailableUpdate.Location, m_fileName);
        }

        /// <summary>
        /// Start the downloaded installer
        /// </summary>
        private void Install()
        {
            Process.Start(new ProcessStartInfo(m_fileName) { UseShellExecute = true });
            m_state = SlotKind.Finished;
        }
    }
}
