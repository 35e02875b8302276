namespace NorroNix.IPC.Dto;

/// <summary>
/// The tunnel configuration: the client's private key and what the server handed out.
/// </summary>
public class IpcRequestWireGuardConfiguration
{
    public string[] AllowedIps { get; set; }

    public string[] Dns { get; set; }

    public bool IsLocalNetworkAccessible { get; set; }

    public string Port { get; set; }

    public string PrivateKey { get; set; }

    public string PublicKey { get; set; }

    public string ServerIp { get; set; }
}
