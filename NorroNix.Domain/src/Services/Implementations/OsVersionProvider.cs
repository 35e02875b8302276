/*
 * Gathers operating-system facts. Bitness and version come from Environment, architecture from
 * RuntimeInformation, language and region from the culture settings, and the release name from the
 * local-machine CurrentVersion registry key.
 */
using System.Globalization;
using System.Runtime.InteropServices;

namespace NorroNix.Domain.Services.Implementations;

/// <summary>
/// The Windows version and release (from the registry), the OS language and the user's region.
/// </summary>
internal class OsVersionProvider : IOsVersionProvider
{
    private const string CurrentVersionPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

    private readonly IRegistryService _registryService;

    public OsVersionProvider(IRegistryService registryService)
    {
        _registryService = registryService;
    }

    public bool Is64BitOs => Environment.Is64BitOperatingSystem;

    public bool Is64BitProcess => Environment.Is64BitProcess;

    /// <summary>
    /// The region follows the user's regional settings, while WindowsLanguage is the installed UI
    /// culture, so the two can differ.
    /// </summary>
    public string IsoRegionName => RegionInfo.CurrentRegion.TwoLetterISORegionName;

    public string WindowsLanguage => CultureInfo.InstalledUICulture.Name;

    public string WindowsPlatform => RuntimeInformation.OSArchitecture.ToString();

    /// <summary>
    /// Empty when the key or the DisplayVersion value is absent.
    /// </summary>
    public string WindowsRelease =>
        _registryService.GetLocalMachineValue(CurrentVersionPath, "DisplayVersion")?.ToString() ?? string.Empty;

    public string WindowsVersion => Environment.OSVersion.Version.ToString();
}
