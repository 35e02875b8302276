/*
 * Pings an IP address given as a string. The timeOut argument defaults to 5000 when omitted.
 */
using System.Threading.Tasks;

namespace NorroNix.Domain.Services
{
    public interface IEndpointChecker
    {
        Task<bool> IsPingSuccess(string ip, int timeOut = 5000);
    }
}
