using System;
using System.Xml.Serialization;

namespace DeviceScan
{
  [Serializable]
  public class DeviceIdentification
  {
    public DeviceIdentification()
    {
    }

    public DeviceIdentification(string mCode, int deviceType, int description,
      string brand, string driveTypeName, int driveType, string languageFileID)
    {
      MCode = mCode;
      DeviceType = deviceType;
      DescriptionNumber = description;
      Brand = brand;
      DriveTypeName = driveTypeName;
      DriveType = driveType;
      LanguageFileID = languageFileID;
    }

    public DeviceIdentification(string mCode, int deviceType, int description,
      string brand, string driveTypeName, int driveType, string languageFileID, int? fixedIndexTableNumber)
      : this(mCode, deviceType, description, brand, driveTypeName, driveType, languageFileID)
    {
      FixedIndexTableNumber = fixedIndexTableNumber;
    }

    public string MCode { get; set; }
    public int DeviceType { get; set; }
    public string Description { get; set; }
    public int DescriptionNumber { get; set; }
    public string Brand { get; set; }
    public int DriveType { get; set; }
    public string DriveTypeName { get; set; }
    public int DefaultBR { get; set; }
    public bool OT { get; set; }
    public bool FD { get; set; }
    public bool VCXTexts { get; set; }
    public bool UseIndexCharFromDevice { get; set; }
    public bool Password { get; set; }
    public string LanguageFileID { get; set; }
    public string ApplicationID { get; set; }

    [XmlIgnore()]
    public int? FixedIndexTableNumber { get; set; }

    [XmlIgnore()]
    public uint? ModuleListRAMAddress { get; set; }
  }
}
