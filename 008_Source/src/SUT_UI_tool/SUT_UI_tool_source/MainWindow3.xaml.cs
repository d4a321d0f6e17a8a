/*
 * Runs a five-step export of log files and scanned device details on a background thread, and
 * shows each step's status in a grid. The background loop moves each step view model from Running
 * to Succeeded or Failed. The log folder and export folder paths are fields shared between the
 * loop and the device scan, and each later step checks them to decide whether it can run. Once the
 * loop ends, FilesExported reports whether any step failed, and the buttons then let the user
 * email or open the export folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using SUT_Domain;
using ToolUpdater;
using SystemUpdateTool;
using DeviceScan;

namespace App
{
  /// <summary>
  /// Interaction logic for MainWindow3.xaml
  /// </summary>
  public partial class MainWindow3 : Window, INotifyPropertyChanged
  {
    #region constructors
    public MainWindow3()
    {
      InitializeComponent();
      // The steps are added before DataContext is set, so the first binding pass already sees all
      // five rows.
      fillSteps();
      DataContext = this;
    }
    #endregion constructors
    #region events
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion events
    #region methods
    private void fillSteps()
    {
      Steps.Add(new StepStatusViewModel(Choice.First));
      Steps.Add(new StepStatusViewModel(Choice.Second));
      Steps.Add(new StepStatusViewModel(Choice.Third));
      Steps.Add(new StepStatusViewModel(Choice.Fourth));
      Steps.Add(new StepStatusViewModel(Choice.Fifth));
    }
    #region event handlers
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      this.backgroundThread = new Thread(this.AsyncLoop);
      // The apartment state has to be set before Start, because it cannot be changed once the
      // thread is running.
      this.backgroundThread.SetApartmentState(ApartmentState.STA);
      this.backgroundThread.Start();
    }

    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (this.backgroundThread != null)
      {
        // Interrupt makes the loop throw ThreadInterruptedException at its next blocking wait,
        // which the loop swallows, and Join then holds the close until the loop has returned.
        this.backgroundThread.Interrupt();
        this.backgroundThread.Join();
      }
    }

    private void btnEmail_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // folder is filled only after the device scan has built the export, so nothing is sent
        // before that.
        if (!string.IsNullOrEmpty(folder))
        {
          string emailTo = @"";
          string emailSubject = string.Concat(new string[] { AppStartup.GetCompanyName(), " ", AppStartup.GetProductName(), " Export Status ", Path.GetFileName(folder) });
          string emailBody = "Export Status";
          SettingsWrapper.SendEMailViaOutlook(emailTo, emailSubject, emailBody, folder);
        }
      }
      catch (Exception ex)
      {
        // Errors are logged instead of rethrown, so a failed send does not take down the window.
        Logger.Record(new LogEntry(ex.ToString(), LogEntry.EventType.Error));
      }
    }

    private void btnOpenFolder_Click(object sender, RoutedEventArgs e)
    {
      if (!string.IsNullOrEmpty(folder))
      {
        string dirPath = System.IO.Path.Combine(SettingsWrapper.GetTempPath(), folder, SettingsWrapper.GetMailAttachmentFolderName());
        System.Diagnostics.Process proc = System.Diagnostics.Process.Start("Explorer.exe", dirPath);
      }
    }


    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }

    #endregion event handlers
    #region properties
    public ImageSource WindowIcon
    {
      get
      {
        return BitmapFrame.Create(new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Production.ico")));
      }

    }
    public BitmapFrame BorderImageLogo
    {
      get
      {
        return BitmapFrame.Create(new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Production.ico")));
      }

    }
    /// <summary>
    /// Returns the same collection every time, so the grid's binding follows in place the state
    /// changes that UpdateValues makes.
    /// </summary>
    public ObservableCollection<StepStatusViewModel> Steps
    {
      get
      {
        return configSteps;
      }
    }

    public Boolean FilesExported
    {
      get
      {
        return _isExported;
      }
      set
      {
        _isExported = value;
        // Raised from the background thread when the loop finishes, so bindings to this flag
        // update after all steps have run.
        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("FilesExported"));
        }
      }
    }

    /// <summary>
    /// Each text is looked up by its id on every read rather than cached.
    /// </summary>
    public string StepTXT { get { return AppStartup.BootstrapperInstance.GetTextById("TXT_Step"); } }
    public string StateTXT { get { return AppStartup.BootstrapperInstance.GetTextById("TXT_State"); } }
    public string TitleTXT { get { return AppStartup.BootstrapperInstance.GetTextById("TXT_Title"); } }
    public string EMailTXT { get { return AppStartup.BootstrapperInstance.GetTextById("TXT_Email"); } }
    public string OpenFolderTXT { get { return AppStartup.BootstrapperInstance.GetTextById("TXT_OpenFolder"); } }
    public string CloseTXT { get { return AppStartup.BootstrapperInstance.GetTextById("TXT_Close"); } }
    #endregion properties
    #region Private methods

    /// <summary>
    /// Each step sets Running, then Succeeded or Failed, and a failed step does not stop the steps
    /// after it. For example, with no log files logFolder stays empty, so the second, third, fourth
    /// and fifth steps all report Failed.
    /// </summary>
    private void AsyncLoop()
    {
      try
      {
        folder = string.Empty;
        logFolder = string.Empty;
        //start logging
        currentStep = GetStep(Choice.First);
        UpdateValues(currentStep, Priority.Running);
        AppLog.RotateLog();
        AppLog.LogStartup();
        UpdateValues(currentStep, Priority.Succeeded);
        //collect the log files
        currentStep = GetStep(Choice.Second);
        UpdateValues(currentStep, Priority.Running);
        GetLogFolder();
        if (logFolder != string.Empty)
        {
          UpdateValues(currentStep, Priority.Succeeded);
        }
        else
        {
          UpdateValues(currentStep, Priority.Failed);
        }
        //device scan
        currentStep = GetStep(Choice.Third);
        UpdateValues(currentStep, Priority.Running);
        if (logFolder != string.Empty)
        {
          // The scan opens a dialog, so it runs on the UI thread, and Invoke waits until it
          // returns so that folder is set before the next check.
          Dispatcher.Invoke(new ThreadWork(RunDeviceScan), new object[0]);
          if (folder != string.Empty)
          {
            UpdateValues(currentStep, Priority.Succeeded);
          }
          else
          {
            UpdateValues(currentStep, Priority.Failed);
          }
        }
        else
        {
          UpdateValues(currentStep, Priority.Failed);
        }
        //at least one file is exported
        currentStep = GetStep(Choice.Fourth);
        UpdateValues(currentStep, Priority.Running);
        if (folder != string.Empty && logFolder != string.Empty)
        {
          // This step runs only if both the log copy and the export folder exist.
          ExportVerifier XMLResult = new ExportVerifier();
          if (XMLResult.ExportXMLFile(folder, logFolder))
          {
            UpdateValues(currentStep, Priority.Succeeded);
          }
          else
          {
            UpdateValues(currentStep, Priority.Failed);
          }
        }
        else
        {
          UpdateValues(currentStep, Priority.Failed);
        }
        //remove the collected log files
        currentStep = GetStep(Choice.Fifth);
        UpdateValues(currentStep, Priority.Running);
        if (logFolder != string.Empty)
        {
          // The collected logs have already been copied into the export's attachments, so only the
          // temporary copy is removed here.
          Directory.Delete(logFolder, true);
          UpdateValues(currentStep, Priority.Succeeded);
        }
        else
        {
          UpdateValues(currentStep, Priority.Failed);
        }
        // The flag starts as true and becomes false as soon as any step is in the Failed state.
        this.FilesExported = true;
        foreach (StepStatusViewModel s in Steps)
        {
          if (s.State == Priority.Failed)
          {
            this.FilesExported = false;
            break;
          }
        }
      }
      catch (ThreadInterruptedException)
      {
      }
      catch (Exception ex)
      {
        Logger.Record(new LogEntry(ex.ToString(), LogEntry.EventType.Error));
        if (currentStep != null)
        {
          // Only the step that was running is marked Failed, and the steps after it keep their
          // initial state.
          UpdateValues(currentStep, Priority.Failed);
        }
        this.FilesExported = false;
      }
    }
    private void AutoSizeColumns(GridView gridView)
    {
      foreach (GridViewColumn c in gridView.Columns)
      {
        // Setting Width to a number and then back to NaN changes the value, which makes the
        // GridView measure the column to its content again. If the width were only set to NaN
        // while it was already NaN, the column would not be resized.
        if (double.IsNaN(c.Width))
        {
          c.Width = c.ActualWidth;
        }
        c.Width = double.NaN;
      }
    }

    private void UpdateValues(StepStatusViewModel step, Priority state)
    {
      step.State = state;
      // The state is set on the calling thread. Column widths can only be changed on the UI
      // thread, so from the loop the resize is queued there without waiting for it.
      if (Dispatcher.CheckAccess())
      {
        AutoSizeColumns(stepGrid);
        return;
      }
      Dispatcher.BeginInvoke(new GridViewRefresher(AutoSizeColumns), stepGrid);
    }

    /// <summary>
    /// Looks through the five steps in order and returns the first one with a matching value. Any
    /// Choice that fillSteps did not add throws instead.
    /// </summary>
    private StepStatusViewModel GetStep(Choice stepNumber)
    {
      foreach (StepStatusViewModel s in Steps)
      {
        if (s.StepEnum == stepNumber)
        {
          return s;
        }
      }
      throw new ArgumentException("Step not found");
    }
    private void GetLogFolder()
    {
      logFolder = string.Empty;
      // A new GUID gives each run its own folder under the temp path.
      logFolder = Path.Combine(SettingsWrapper.GetTempPath(), Guid.NewGuid().ToString());
      if (Directory.Exists(logFolder))
      {
        Directory.Delete(logFolder, true);
      }
      DirectoryInfo dirInfo = Directory.CreateDirectory(logFolder);
      List<FileInfo> filenames = SettingsWrapper.CollectLogFiles(AppStartup.BuildLogPath(), logFolder);
      if (filenames.Count == 0)
      {
        Logger.Dispatch(new LogEntry(string.Format("{0} does not contain any files", logFolder), LogEntry.EventType.Message));
        Directory.Delete(logFolder, true);
        // An empty logFolder is the signal that AsyncLoop reads as a failed collection.
        logFolder = string.Empty;
      }
    }

    /// <summary>
    /// Scans for devices (002's scan window) and puts the export together: the devices chosen and the collected
    /// log files, in the export folder's attachment folder
    /// </summary>
    private void RunDeviceScan()
    {
      DeviceScanView scan = new DeviceScanView(true, new List<string> { (string)Application.Current.Resources["IDS_CUSTOMIZATION_BRANDID"] }, DeviceManager.DeviceIdentifications, null, null, true, true);
      scan.Owner = this;
      scan.ShowDialog();
      // The time uses dots instead of colons because a colon is not allowed in a Windows folder
      // name.
      string exportFolder = Path.Combine(SettingsWrapper.GetTempPath(), string.Concat(AppStartup.GetProductName(), " ", DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss")));
      string attachments = Path.Combine(exportFolder, SettingsWrapper.GetMailAttachmentFolderName());
      Directory.CreateDirectory(attachments);
      // Writes one tab-separated line per selected device with its drive name, drive type, brand,
      // port and device.
      File.WriteAllLines(Path.Combine(attachments, "Devices.txt"), scan.SelectedList.Select(d => string.Join("\t", d.DriveName, d.DriveType, d.Brand, d.Connection.Port, d.Connection.Device)));
      foreach (TargetDevice device in scan.SelectedList)
      {
        device.CloseConnection();
      }
      foreach (string file in Directory.GetFiles(logFolder))
      {
        // File.Copy is called without overwrite, but the attachments folder has just been created,
        // so no names clash.
        File.Copy(file, Path.Combine(attachments, Path.GetFileName(file)));
      }
      // This is set only after every write and copy has succeeded, so an exception above leaves
      // folder empty and the step is reported as Failed.
      folder = exportFolder;
    }

    #endregion private methods
    #endregion methods
    #region fields
    private Boolean _isExported;
    private Thread backgroundThread;
    private StepStatusViewModel currentStep;
    private ObservableCollection<StepStatusViewModel> configSteps = new ObservableCollection<StepStatusViewModel>();
    /// <summary>
    /// An empty value means there is no collected log folder. It is reset at the start of each run.
    /// </summary>
    private string logFolder = string.Empty;
    /// <summary>
    /// The full path of the export folder, or empty until RunDeviceScan finishes.
    /// </summary>
    private string folder = string.Empty;
    #endregion fields
    #region delegates
    /// <summary>
    /// These delegates wrap methods for the Dispatcher calls in AsyncLoop and UpdateValues.
    /// </summary>
    private delegate void ThreadWork();
    private delegate void GridViewRefresher(GridView view);
    #endregion delegates
  }
}
