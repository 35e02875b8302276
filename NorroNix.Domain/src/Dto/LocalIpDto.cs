using System.Net;

namespace NorroNix.Domain.Dto
{
    /// <summary>
    /// The addresses of a network adapter.
    /// </summary>
    public class LocalIpDto
    {
        public IPAddress Ipv4Address { get; set; }

        public IPAddress Ipv6Address { get; set; }
    }
}
