namespace NorroNix.Authorization.Dto;

/// <summary>
/// Reply from the confirm call. A blank Token counts as failure.
/// </summary>
internal class VerificationCodeResult
{
    public string? Token { get; set; }
}
