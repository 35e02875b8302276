/*
 * Remote token calls used by AuthorizationService; the implementation returns null for failed
 * queries and throws only on blank arguments.
 */
using System.Threading.Tasks;
using NorroNix.Authorization.Dto;

namespace NorroNix.Authorization.Services.Contracts;

internal interface IAuthorizationApiClient
{
    Task<TokenResult?> RenewTokenAsync(string jwtToken);

    Task<TokenResult?> UpgradeTokenAsync(string jwtToken);

    Task<TokenResult?> VerifyCodeAsync(string code);

    Task<VerificationCodeResult?> ConfirmAuthenticationAsync(string token);

    Task LogOutUserAsync(string token);
}
