/*
 * Holds one generated key pair as two strings, the public and the private key, both set by the
 * constructor.
 */
namespace NorroNix.Connections.Electra.Dto
{
    public class KeyPair
    {
        public KeyPair(string publicKey, string privateKey)
        {
            Public = publicKey;
            Private = privateKey;
        }

        public string Private { get; set; }

        public string Public { get; set; }
    }
}
