using System.Threading;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Connects and disconnects the VPN and reports on the live connection.
    /// </summary>
    public interface IVpnConnectionManager
    {
        bool CheckForActiveConnection();

        Task ConnectAsync(ConnectionInfo connectionInfo, CancellationToken token);

        Task DisconnectAsync();

        string GetConnectedInterfaceName();

        string GetConnectedServerIp();

        string GetHostAddress();
    }
}
