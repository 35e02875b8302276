using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Sends an ICMP echo.
    /// </summary>
    public interface IPingService
    {
        Task<IPStatus> SendPingAsync(string ip, int timeout);
    }
}
