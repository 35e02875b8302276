/*
 * Request body posted both to register and to unregister a client; the unregister call leaves
 * Password unset.
 */
namespace NorroNix.Connections.Electra.Dto
{
    public class RegisterRequest
    {
        public string Password { get; set; }

        public string Profile { get; set; }

        public string PublicKey { get; set; }

        public string Username { get; set; }
    }
}
