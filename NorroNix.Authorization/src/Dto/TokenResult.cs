/*
 * Token carried in replies to the verify, renew and upgrade calls.
 */
namespace NorroNix.Authorization.Dto;

internal class TokenResult
{
    public string? Token { get; set; }
}
