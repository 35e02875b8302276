namespace NorroNix.Domain.Dto
{
    /// <summary>
    /// The newest release, as the version file describes it, with an installer per architecture.
    /// </summary>
    public class AvailableVersion
    {
        public string LatestVersion { get; set; }

        public InstallerInfo X64 { get; set; }

        public InstallerInfo X86 { get; set; }
    }

    public class InstallerInfo
    {
        public string DownloadUrl { get; set; }

        public string FileName { get; set; }
    }
}
