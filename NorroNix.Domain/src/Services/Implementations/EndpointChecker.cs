using System.Net.NetworkInformation;

namespace NorroNix.Domain.Services.Implementations;

/// <summary>
/// An endpoint is reachable when it answers a ping in time; a failed ping counts as unreachable.
/// </summary>
public class EndpointChecker : IEndpointChecker
{
    private readonly IPingService _pingService;

    public EndpointChecker(IPingService pingService)
    {
        _pingService = pingService;
    }

    public async Task<bool> IsPingSuccess(string ip, int timeOut = 5000)
    {
        try
        {
            return await _pingService.SendPingAsync(ip, timeOut) == IPStatus.Success;
        }
        catch (PingException)
        {
            return false;
        }
    }
}
