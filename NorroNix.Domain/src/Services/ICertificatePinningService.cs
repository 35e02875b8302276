using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Certificate pinning for backend connections.
    /// </summary>
    public interface ICertificatePinningService
    {
        /// <summary>
        /// Turns pinning off for later checks.
        /// </summary>
        void Disable();

        /// <summary>
        /// Checks whether certificate is pinned or not.
        /// </summary>
        /// <param name="sender">Sender of the request.</param>
        /// <param name="certificate">Certificate used for HTTPS connection.</param>
        /// <param name="chain">Validity information.</param>
        /// <param name="sslPolicyErrors">SSL errors.</param>
        /// <returns>True if the certificate matches the pinned certificate otherwise false. </returns>
        bool PinPublicKey(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors);

        /// <summary>
        /// Same check in the form of the HttpClientHandler validation callback signature.
        /// </summary>
        bool PinPublicKeyHttp(
            HttpRequestMessage requestMessage,
            X509Certificate2 certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors);
    }
}
