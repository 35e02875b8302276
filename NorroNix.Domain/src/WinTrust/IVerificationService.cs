namespace NorroNix.Domain.WinTrust
{
    /// <summary>
    /// Checks a file's Authenticode signature.
    /// </summary>
    public interface IVerificationService
    {
        bool VerifyFileSignature(string path);
    }
}
