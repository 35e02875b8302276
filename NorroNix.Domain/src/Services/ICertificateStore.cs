namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Checks the root certificate store.
    /// </summary>
    public interface ICertificateStore
    {
        /// <summary>
        /// Checks whether the VPN root certificate is installed.
        /// </summary>
        /// <returns>True if certificate is successfully installed to the user Root certificate storage, otherwise
        /// false.</returns>
        bool IsAtlasRootCertificateInstalled();
    }
}
