namespace App.Setup
{
    /// <summary>
    /// Texts of the setup window: names of the texts in the strings file (UpdateChecker.GetString) and fixed parts
    /// </summary>
    internal static class SR
    {
        public const string CommandLine = "{0} {1} {2} - Update";
        public const string LabelSeparator = ": ";
        public const string TwoDecimal = "0.00";
        public const string Megabyte = " MB";
        public const string Of = " / ";

        public const string GetUpdateInfo = "GetUpdateInfo";
        public const string VendorLabel = "VendorLabel";
        public const string NameLabel = "NameLabel";
        public const string BrandLabel = "BrandLabel";
        public const string VersionLabel = "VersionLabel";
        public const string UpdateMessage = "UpdateMessage";
        public const string SizeLabel = "SizeLabel";
        public const string UpdatePrompt = "UpdatePrompt";
        public const string UpToDate = "UpToDate";
        public const string Downloading = "Downloading";
        public const string ProgressLabel = "ProgressLabel";
        public const string DownloadComplete = "DownloadComplete";
        public const string ReadyToInstallDetails = "ReadyToInstallDetails";
        public const string InstallPrompt = "InstallPrompt";
        public const string Installing = "Installing";
        public const string ErrorMessage = "ErrorMessage";
    }
}
