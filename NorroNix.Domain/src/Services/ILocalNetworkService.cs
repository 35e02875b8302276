using System.Threading.Tasks;
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// The local network adapters: addresses, usage, other VPNs and network changes.
    /// </summary>
    public interface ILocalNetworkService
    {
        LocalIpDto GetLocalIpAddress(string networkInterfaceName);

        /// <summary>
        /// Bytes sent and received by the adapter, in megabytes.
        /// </summary>
        double GetNetworkUsage(string networkInterfaceName);

        bool IsLocalIpv4AddressValid();

        (bool, string) IsOtherVpnConnected();

        Task StartNetworkChangeDetect();
    }
}
