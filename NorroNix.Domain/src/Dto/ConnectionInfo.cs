using System.Net;

namespace NorroNix.Domain.Dto
{
    /// <summary>
    /// The server to connect to and the user's VPN credentials for it.
    /// </summary>
    public class ConnectionInfo
    {
        public NetworkCredential Credentials { get; set; }

        public int LocationId { get; set; }

        public int ServerId { get; set; }

        public string ServerIp { get; set; }

        public string ServerName { get; set; }
    }
}
