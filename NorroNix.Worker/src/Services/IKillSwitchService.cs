/*
 * Declares kill switch control that is driven by IPC address requests, along with a query for
 * whether the switch is currently active.
 */
using NorroNix.IPC.Dto;

namespace NorroNix.Worker.Services;

public interface IKillSwitchService
{
    void Activate(IpcRequestIpAddress  addresses);

    void Update(IpcRequestIpAddress addresses);

    void Deactivate();

    void AddServerIp(string vpnServerIp);

     bool IsKillSwitchActive();
}
