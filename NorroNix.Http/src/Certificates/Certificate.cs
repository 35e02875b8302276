/*
 * Loads the two root certificates used for pinning. One comes from a resource embedded in this
 * assembly; the other is found by searching the current user's trusted root store.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace NorroNix.Http.Certificates
{
    internal static class Certificate
    {
        public static X509Certificate2 GetCloudflareRootCertificate()
        {
            using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("NorroNix.Http.Certificates.CloudflareRoot.crt");
            if (stream == null)
            {
                return null;
            }

            // The buffer is sized from the stream length and filled one byte at a time. A missing
            // resource yields null instead of a certificate.
            var bytes = new byte[stream.Length];

            for (var i = 0; i < stream.Length; i++)
            {
                bytes[i] = (byte)stream.ReadByte();
            }

            return new X509Certificate2(bytes);
        }

        public static X509Certificate2 GetAtlasRootCertificate()
        {
            var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);

            return store.Certificates
                .Cast<X509Certificate2>()
                .FirstOrDefault(c => c.Issuer.Contains("NorroNix Root CA"));
        }
    }
}
