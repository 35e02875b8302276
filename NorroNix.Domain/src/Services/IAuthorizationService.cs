using NorroNix.Domain.Dto;
using System.Threading;
using System.Threading.Tasks;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Token and login handling.
    /// </summary>
    public interface IAuthorizationService
    {
        Task DeleteUserDetailsAsync();

        Task LogOutUser();

        Task<string> GetTokenAsync(CancellationToken cancellationToken);

        Task UpdateTokenAsync(string token);

        /// <summary>
        /// Exchanges a token for an upgraded JWT; failures come back in Result.
        /// </summary>
        Task<Result> UpgradeJwtAsync(string token);

        /// <summary>
        /// Verifies 6 digit code or magic link when logging in user to an account.
        /// </summary>
        Task<Result> VerifyCodeAsync(string code);
    }
}
