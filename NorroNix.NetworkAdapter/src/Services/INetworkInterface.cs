/*
 * Abstracts the static NetworkInterface queries so the local network service can be given
 * substitutes.
 */
using System.Net.NetworkInformation;

namespace NorroNix.NetworkAdapter.Services
{
    internal interface INetworkInterface
    {
        NetworkInterface[] GetAllNetworkInterfaces();

        bool GetIsNetworkAvailable();
    }
}
