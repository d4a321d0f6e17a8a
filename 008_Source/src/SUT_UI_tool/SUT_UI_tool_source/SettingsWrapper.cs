using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace SystemUpdateTool
{
  /// <summary>
  /// Where the export of events (MainWindow3) is put together, and how it is handed on
  /// </summary>
  public static class SettingsWrapper
  {
    public static string GetTempPath()
    {
      return Path.GetTempPath();
    }

    /// <summary>
    /// The folder of an export that holds the files to attach to the mail
    /// </summary>
    public static string GetMailAttachmentFolderName()
    {
      return "Attachments";
    }

    /// <summary>
    /// Moves the program's log files (the files of the log file's kind beside it; the settings file lives there
    /// too and stays) into the given folder
    /// </summary>
    /// <param name="logFile">the program's log file (AppStartup.BuildLogPath())</param>
    /// <param name="logFolder">the folder that collects them</param>
    /// <returns>the files collected</returns>
    public static List<FileInfo> CollectLogFiles(string logFile, string logFolder)
    {
      DirectoryInfo logDirectory = new DirectoryInfo(Path.GetDirectoryName(logFile));
      if (!logDirectory.Exists)
      {
        return new List<FileInfo>();
      }
      List<FileInfo> filenames = logDirectory.GetFiles("*" + Path.GetExtension(logFile)).ToList<FileInfo>();
      foreach (FileInfo file in filenames)
      {
        File.Move(file.FullName, Path.Combine(logFolder, file.Name));
      }
      return filenames;
    }

    /// <summary>
    /// Opens a new message in the user's mail program (no mail server is used); the body names the folder
    /// whose files are to be attached
    /// </summary>
    public static void SendEMailViaOutlook(string to, string subject, string body, string folder)
    {
      string attachments = Path.Combine(GetTempPath(), folder, GetMailAttachmentFolderName());
      string mail = string.Concat("mailto:", to, "?subject=", Uri.EscapeDataString(subject), "&body=", Uri.EscapeDataString(string.Concat(body, Environment.NewLine, attachments)));
      Process.Start(new ProcessStartInfo(mail) { UseShellExecute = true });
    }
  }
}
