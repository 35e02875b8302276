namespace NorroNix.Authorization.Dto;

/// <summary>
/// Reply from the confirm call. A blank Token makes the service throw.
/// </summary>
internal class VerificationCodeResult
{
    public string? Token { get; set; }
}
