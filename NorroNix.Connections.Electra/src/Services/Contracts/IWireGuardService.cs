/*
 * Contract for adding and removing the WireGuard tunnel configuration and for running the tunnel
 * service from a config file path.
 */
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using NorroNix.IPC.Dto;

namespace NorroNix.Connections.Electra.Services.Contracts
{
    public interface IWireGuardService
    {
        Task<bool> Add(IpcRequestWireGuardConfiguration config, CancellationToken token);

        Task Remove();

        Task Run([MarshalAs(UnmanagedType.LPWStr)] string configFile);
    }
}
