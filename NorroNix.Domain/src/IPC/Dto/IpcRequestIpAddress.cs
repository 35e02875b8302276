namespace NorroNix.IPC.Dto;

/// <summary>
/// The addresses the kill switch lets through: the VPN server, the tunnel interface and its host,
/// and the local network when the setting allows it.
/// </summary>
public class IpcRequestIpAddress
{
    public string HostAddress { get; set; }

    public bool IsLocalNetworkAccessible { get; set; }

    public string NetworkInterfaceName { get; set; }

    public string ServerIp { get; set; }
}
