/*
 * Body of the login request, serialised to snake case JSON.
 */
namespace NorroNix.Authorization.Dto;

internal class LoginRequest
{
    public string? Email { get; set; }

    public bool MarketingConsent { get; set; }
}
