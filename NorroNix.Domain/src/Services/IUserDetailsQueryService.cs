using System.Net;
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// The signed-in user's details and VPN credentials, cached between reads.
    /// </summary>
    public interface IUserDetailsQueryService
    {
        /// <summary>
        /// Reads the details from the backend, bypassing the cache.
        /// </summary>
        Task<UserDetailsDto?> ForceGetUserDetailsAsync(CancellationToken cancellationToken);

        Task<NetworkCredential?> GetUserCredentialsAsync(CancellationToken cancellationToken);

        Task<UserDetailsDto?> GetUserDetailsAsync(CancellationToken cancellationToken = default);

        Task InvalidateCache();

        Task<bool> IsUserServiceExpired();
    }
}
