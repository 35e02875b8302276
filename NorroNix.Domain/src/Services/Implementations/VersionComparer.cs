/*
 * Compares dotted version strings from the server with the running app's version, reading them as
 * major, minor and patch. Missing parts count as 0, and parts beyond the third are ignored. The
 * patch is compared with Version.Build. int.Parse throws on a part that is not numeric.
 */
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Services.Implementations;

public class VersionComparer : IVersionCompareService
{
    private readonly IAppVersionProvider _appVersionProvider;

    public VersionComparer(IAppVersionProvider appVersionProvider)
    {
        _appVersionProvider = appVersionProvider;
    }

    /// <summary>
    /// Returns true only when the server version is strictly higher. For example, with app 2.3.1,
    /// "2.4" gives true, "2.3.1" gives false, and a null version or value gives false.
    /// </summary>
    public bool IsAvailableVersionNewer(AvailableVersion availableVersion)
    {
        if (availableVersion?.LatestVersion == null)
        {
            return false;
        }

        var parsedVersion = availableVersion.LatestVersion.Split(".");

        var majorServerVersion = int.Parse(parsedVersion[0]);
        var minorServerVersion = parsedVersion.Length > 1 ? int.Parse(parsedVersion[1]) : 0;
        var patchServerVersion = parsedVersion.Length > 2 ? int.Parse(parsedVersion[2]) : 0;

        if (majorServerVersion > _appVersionProvider.Version.Major)
        {
            return true;
        }

        if (majorServerVersion == _appVersionProvider.Version.Major &&
            minorServerVersion > _appVersionProvider.Version.Minor)
        {
            return true;
        }

        return majorServerVersion == _appVersionProvider.Version.Major && minorServerVersion == _appVersionProvider.Version.Minor &&
               patchServerVersion > _appVersionProvider.Version.Build;
    }

    /// <summary>
    /// Returns true when the minimum is at or below the current version, and false for null or
    /// empty input. For example, with app 2.3.1, "2.3" parses as 2.3.0, which is below build 1, so
    /// true; "3" gives false.
    /// </summary>
    public bool IsCurrentVersionSupported(string minimumSupportedVersion)
    {
        if (string.IsNullOrEmpty(minimumSupportedVersion))
        {
            return false;
        }

        var parsedVersion = minimumSupportedVersion.Split(".");

        var majorServerVersion = int.Parse(parsedVersion[0]);
        var minorServerVersion = parsedVersion.Length > 1 ? int.Parse(parsedVersion[1]) : 0;
        var patchServerVersion = parsedVersion.Length > 2 ? int.Parse(parsedVersion[2]) : 0;

        if (majorServerVersion < _appVersionProvider.Version.Major)
        {
            return true;
        }

        if (majorServerVersion == _appVersionProvider.Version.Major &&
            minorServerVersion < _appVersionProvider.Version.Minor)
        {
            return true;
        }

        // An exactly equal version still counts as supported.
        return (majorServerVersion == _appVersionProvider.Version.Major && minorServerVersion == _appVersionProvider.Version.Minor && patchServerVersion == _appVersionProvider.Version.Build
            || majorServerVersion == _appVersionProvider.Version.Major && minorServerVersion == _appVersionProvider.Version.Minor
            && patchServerVersion < _appVersionProvider.Version.Build);
    }
}
