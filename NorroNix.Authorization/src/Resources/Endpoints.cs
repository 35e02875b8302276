/*
 * Relative request paths used by the API clients; VerifyCodeEndpoint puts the code into the path,
 * so "abc" becomes /v1/tokens/abc.
 */
namespace NorroNix.Authorization.Resources;

internal static class Endpoints
{
    public const string LogInRequest = "/v1/request/join";

    public const string RenewIdentity = "/v1/user/renew_identity";

    public const string AuthenticationConfirmation = "/v1/auth/confirm";

    public const string UserLogOut = "/v1/users/logout";

    public const string UpgradeIdentity = "/v2/user/upgrade_identity";

    public static string VerifyCodeEndpoint(string code) => $"/v1/tokens/{code}";
}
