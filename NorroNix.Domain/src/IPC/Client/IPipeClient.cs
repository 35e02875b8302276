using NorroNix.IPC.Dto;

namespace NorroNix.IPC.Client;

/// <summary>
/// Sends requests to the worker service over its named pipe.
/// </summary>
public interface IPipeClient
{
    Task<IpcResponse> SendRequestAsync(IpcRequest request);
}
