/*
 * Declares installing a tunnel service from an IPC configuration and removing it.
 */
using NorroNix.IPC.Dto;

namespace NorroNix.Worker.Services;

public interface IWireGuardService
{
    bool Add(IpcRequestWireGuardConfiguration config, bool ephemeral, string serviceName);

    void Remove();
}
