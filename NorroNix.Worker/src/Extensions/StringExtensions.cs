/*
 * Validates address text as an IP: it must be non-empty and pass IPAddress.TryParse. IPv6 text is
 * accepted once it parses, while IPv4 must also be written as four non-empty dot-separated parts.
 * Any other address family fails.
 */
using System.Net;
using System.Net.Sockets;

namespace NorroNix.Worker.Extensions;

internal static class StringExtensions
{
    public static bool IsIpAddressValid(this string ipAddress)
    {
        if (string.IsNullOrEmpty(ipAddress))
        {
            return false;
        }

        if (!IPAddress.TryParse(ipAddress, out var ip))
        {
            return false;
        }

        switch (ip.AddressFamily)
        {
            case AddressFamily.InterNetwork:
            {
                if (ipAddress.Length <= 6 || !ipAddress.Contains('.'))
                {
                    return false;
                }

                var elements = ipAddress.Split('.');
                return elements.Length == 4 && elements[0].Length > 0 && elements[1].Length > 0 &&
                       elements[2].Length > 0 && elements[3].Length > 0;
            }
            case AddressFamily.InterNetworkV6:
                return true;
            default:
                return false;
        }
    }
}
