/*
 * Server reply to registration: the allowed IPs, DNS servers, port and server public key that
 * become the tunnel configuration.
 */
namespace NorroNix.Connections.Electra.Dto
{
    public class RegisterResponse
    {
        public string[] AllowedIps { get; set; }

        public string[] Dns { get; set; }

        public string Port { get; set; }

        public string PublicKey { get; set; }
    }
}
