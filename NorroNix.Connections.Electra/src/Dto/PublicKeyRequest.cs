/*
 * Carries a single public key string as a request body.
 */
namespace NorroNix.Connections.Electra.Dto
{
    public class PublicKeyRequest
    {
        public string PublicKey { get; set; }
    }
}
