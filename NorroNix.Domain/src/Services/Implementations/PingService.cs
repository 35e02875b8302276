/*
 * Sends one ICMP echo to ip, waits up to timeout milliseconds, and returns only the reply status.
 */
using System.Net.NetworkInformation;

namespace NorroNix.Domain.Services.Implementations;

internal class PingService : IPingService
{
    public async Task<IPStatus> SendPingAsync(string ip, int timeout)
    {
        using var ping = new Ping();
        var reply = await ping.SendPingAsync(ip, timeout);
        return reply.Status;
    }
}
