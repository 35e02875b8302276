namespace NorroNix.Domain.Services
{
    /// <summary>
    /// The operating system the app runs on.
    /// </summary>
    public interface IOsVersionProvider
    {
        bool Is64BitOs { get; }

        bool Is64BitProcess { get; }

        string IsoRegionName { get; }

        string WindowsLanguage { get; }

        string WindowsPlatform { get; }

        string WindowsRelease { get; }

        string WindowsVersion { get; }
    }
}
