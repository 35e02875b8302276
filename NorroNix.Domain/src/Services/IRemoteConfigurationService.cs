using System.Threading.Tasks;
using NorroNix.Domain.Dto.RemoteConfig;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// The remote configuration, read from the backend and kept until refreshed.
    /// </summary>
    public interface IRemoteConfigurationService
    {
        Task<RemoteConfig?> GetConfigurationAsync(bool forceRefresh = false);
    }
}
