using System.IO;
using System.Xml.Linq;
using SystemUpdateTool;

namespace SUT_Domain
{
  /// <summary>
  /// Checks an export of events and writes its list of files
  /// </summary>
  public class ExportVerifier
  {
    /// <summary>
    /// Writes the export's XML file, listing the collected log files, into its attachment folder
    /// </summary>
    /// <param name="folder">the export folder</param>
    /// <param name="logFolder">the folder of the collected log files</param>
    /// <returns>false when a collected log file is missing from the export, or when none was collected</returns>
    public bool ExportXMLFile(string folder, string logFolder)
    {
      string attachments = Path.Combine(SettingsWrapper.GetTempPath(), folder, SettingsWrapper.GetMailAttachmentFolderName());
      XElement export = new XElement("Export");
      foreach (string file in Directory.GetFiles(logFolder))
      {
        if (!File.Exists(Path.Combine(attachments, Path.GetFileName(file))))
        {
          return false;
        }
        export.Add(new XElement("File", Path.GetFileName(file)));
      }
      export.Save(Path.Combine(attachments, "Export.xml"));
      return export.HasElements;
    }
  }
}
