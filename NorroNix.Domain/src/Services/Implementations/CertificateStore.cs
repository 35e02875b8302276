using System.Security.Cryptography.X509Certificates;

namespace NorroNix.Domain.Services.Implementations;

/// <summary>
/// Looks for the NorroNix root in the current user's trusted root store.
/// </summary>
internal class CertificateStore : ICertificateStore
{
    public bool IsAtlasRootCertificateInstalled()
    {
        using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadOnly);

        return store.Certificates.Any(c => c.Issuer.Contains("NorroNix Root CA"));
    }
}
