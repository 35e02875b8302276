/*
 * Pins TLS server certificates for HTTP traffic to two known roots. The constructor loads both
 * roots through Certificate and registers PinPublicKey as the process-wide ServicePointManager
 * validation callback; PinPublicKeyHttp offers the same check with an HttpRequestMessage
 * parameter. Both derive an expected DNS name from the request host and pass it to Validate.
 * Validate rejects any TLS policy error, a SAN that lacks the name, or a root matching neither
 * pinned thumbprint, and then checks the chain. After Disable is called, every later check
 * succeeds.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using NorroNix.Domain.Services;
using NorroNix.Http.Certificates;
using Microsoft.Extensions.Logging;

namespace NorroNix.Http.Services
{
    internal class CertificatePinningService : ICertificatePinningService
    {
        /// <summary>
        /// Compared with each extension's OID to find the Subject Alternative Name extension.
        /// </summary>
        private const string SubjectAlternativeNameOid = "2.5.29.17";

        private readonly X509Certificate2 _norroNixRoot;
        private readonly X509Certificate2 _cloudflareRoot;
        private readonly ILogger<CertificatePinningService> _logger;

        /// <summary>
        /// Set by Disable and never cleared here; while it is set, Validate accepts every
        /// certificate.
        /// </summary>
        private bool _bypassCertificatePinning;

#pragma warning disable SYSLIB0014
        public CertificatePinningService(ILogger<CertificatePinningService> logger)
        {
            _logger = logger;
            _cloudflareRoot = Certificate.GetCloudflareRootCertificate();
            _norroNixRoot = Certificate.GetAtlasRootCertificate();

            // The ServicePointManager callback is process-wide, so this assignment replaces any
            // earlier callback and applies to every request that uses it.
            ServicePointManager.ServerCertificateValidationCallback = PinPublicKey;
        }
#pragma warning restore SYSLIB0014

        public void Disable()
        {
            _bypassCertificatePinning = true;
        }

        public bool PinPublicKey(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            var cert = new X509Certificate2(certificate);

            // Default name used when the sender is neither an HttpRequestMessage nor an
            // HttpWebRequest.
            var dnsName = "norronix.com";

            if (sender is HttpRequestMessage msg)
            {
                dnsName = GetDnsFromHost(msg.RequestUri.Host);
            }

#pragma warning disable SYSLIB0014
            if (sender is HttpWebRequest req)
            {
                dnsName = GetDnsFromHost(req.Host);
            }
#pragma warning restore SYSLIB0014

            return Validate(cert, chain, sslPolicyErrors, dnsName);
        }

        public bool PinPublicKeyHttp(HttpRequestMessage requestMessage, X509Certificate2 certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            var dnsName = GetDnsFromHost(requestMessage.RequestUri?.Host);

            return Validate(certificate, chain, sslPolicyErrors, dnsName);
        }

        private string GetDnsFromHost(string host)
        {
            if (string.IsNullOrWhiteSpace(host))
            {
                return "norronix.com";
            }

            if (!host.Any(char.IsLetter))
            {
                return host;
            }

            // The first label is dropped, so "vpn.norronix.com" becomes "norronix.com"; a
            // single-label host yields an empty string and falls back to the default.
            var parts = host.Split('.');
            var dnsName = string.Join('.', parts.Skip(1));

            if (!string.IsNullOrWhiteSpace(dnsName))
            {
                return dnsName;
            }

            return "norronix.com";
        }

        private string GetSubjectAlternativeName(X509ExtensionCollection extensions)
        {
            foreach (var ext in extensions)
            {
                if (ext.Oid.Value == SubjectAlternativeNameOid)
                {
                    var extData = new AsnEncodedData(ext.Oid, ext.RawData);
                    // Format(false) renders all SAN entries on one line, which Validate then
                    // searches as a plain string.
                    return extData.Format(false);
                }
            }

            return string.Empty;
        }

        private bool Validate(X509Certificate2 certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors, string requestDnsName)
        {
            if (_bypassCertificatePinning)
            {
                return true;
            }

            var sanString = GetSubjectAlternativeName(certificate.Extensions);
            // The last chain element is the root of the chain handed over by the TLS layer.
            var lastChainElementIndex = chain.ChainElements.Count - 1;

            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                _logger.LogWarning($"SSL policy error: {sslPolicyErrors}. Http request blocked.");
                return false;
            }

            // This is a case-insensitive substring test. For host api.norronix.com, the name
            // norronix.com passes if any SAN entry contains it, for example *.norronix.com.
            if (!sanString.Contains(requestDnsName, System.StringComparison.OrdinalIgnoreCase))
            {
                _logger.LogWarning("Certificate has no matching issued for DNS.");
                return false;
            }

            // The root must have the thumbprint of one of the two roots loaded in the constructor.
            if (chain.ChainElements[lastChainElementIndex].Certificate.Thumbprint != _cloudflareRoot.Thumbprint
                && chain.ChainElements[lastChainElementIndex].Certificate.Thumbprint != _norroNixRoot.Thumbprint)
            {
                _logger.LogWarning("Root certificate thumbprint not match.");
                return false;
            }

            if (chain.ChainElements[lastChainElementIndex].Certificate.Issuer.Contains("NorroNix Root CA"))
            {
                // For a root whose issuer names NorroNix Root CA, the chain is rebuilt with
                // revocation checks off, and the result of that build decides.
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;

                if (chain.Build(certificate))
                {
                    return true;
                }

                _logger.LogWarning("NorroNix root Certificate verification failed.");

                return false;
            }

            // Certificates under any other root go through Verify, which validates the certificate
            // chain with the default policy.
            if (certificate.Verify())
            {
                return true;
            }

            _logger.LogWarning("Certificate verification failed.");

            return false;
        }
    }
}
