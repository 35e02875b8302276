using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Compares the running version with the available and the minimum supported ones.
    /// </summary>
    public interface IVersionCompareService
    {
        bool IsAvailableVersionNewer(AvailableVersion availableVersion);

        bool IsCurrentVersionSupported(string minimumSupportedVersion);
    }
}
