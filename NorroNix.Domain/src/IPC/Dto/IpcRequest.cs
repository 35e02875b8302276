using Newtonsoft.Json;

namespace NorroNix.IPC.Dto;

/// <summary>
/// One request to the worker service; only the members its type needs are set.
/// </summary>
public class IpcRequest
{
    public IpcRequest(IpcRequestType type)
    {
        Type = type;
    }

    public IpcRequestType Type { get; }

    public IpcRequestWireGuardConfiguration Configuration { get; set; }

    public IpcRequestIpAddress IpAddress { get; set; }

    public string ServerIp { get; set; }

    public string ServiceName { get; set; }

    /// <summary>
    /// Cancels the client's wait; it is not sent.
    /// </summary>
    [JsonIgnore]
    public CancellationToken CancellationToken { get; set; }
}
