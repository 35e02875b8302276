using System.Threading.Tasks;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// The kill switch, which the worker service applies as firewall rules.
    /// </summary>
    public interface IKillSwitchService
    {
        Task AddServerIp(string serverIp);

        Task ChangeServerIpAsync(string serverIp, string networkInterfaceName, string hostAddress);

        Task DisableKillSwitchAsync();

        Task EnableKillSwitchAsync(string serverIp, string networkInterfaceName, string hostAddress);

        Task<bool> IsKillSwitchActive();
    }
}
