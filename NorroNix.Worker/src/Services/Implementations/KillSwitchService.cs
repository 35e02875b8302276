using System.Net.NetworkInformation;
using NorroNix.IPC.Dto;
using Microsoft.Extensions.Logging;

namespace NorroNix.Worker.Services.Implementations;

/// <summary>
/// Blocks all outbound traffic through the firewall policy and lets through, by allow rules under
/// one name, the VPN server, the tunnel interface's addresses, its host and, when the setting
/// allows it, the local network.
/// </summary>
internal class KillSwitchService : IKillSwitchService
{
    private const string RuleName = "NorroNix Kill Switch";
    private readonly ILogger<KillSwitchService> _logger;
    private readonly INetshService _netshService;

    public KillSwitchService(ILogger<KillSwitchService> logger, INetshService netshService)
    {
        _logger = logger;
        _netshService = netshService;
    }

    public void Activate(IpcRequestIpAddress addresses)
    {
        Update(addresses);
        _netshService.ExecuteCommand("advfirewall set allprofiles firewallpolicy blockinbound,blockoutbound");
        _logger.Log(LogLevel.Information, "Kill switch activated.");
    }

    public void Update(IpcRequestIpAddress addresses)
    {
        DeleteRules();
        AddServerIp(addresses.ServerIp);
        // netsh rules take addresses, not interface names; link-local ones carry a scope it rejects.
        var tunnelAddresses = NetworkInterface.GetAllNetworkInterfaces()
            .Where(networkInterface => networkInterface.Name == addresses.NetworkInterfaceName)
            .SelectMany(networkInterface => networkInterface.GetIPProperties().UnicastAddresses)
            .Where(unicast => !unicast.Address.IsIPv6LinkLocal)
            .Select(unicast => unicast.Address.ToString()).ToList();
        if (tunnelAddresses.Count > 0)
        {
            AddRule($"localip={string.Join(',', tunnelAddresses)}");
        }

        if (!string.IsNullOrEmpty(addresses.HostAddress))
        {
            AddRule($"remoteip={addresses.HostAddress}");
        }

        if (addresses.IsLocalNetworkAccessible)
        {
            AddRule("remoteip=localsubnet");
        }
    }

    public void Deactivate()
    {
        _netshService.ExecuteCommand("advfirewall set allprofiles firewallpolicy blockinbound,allowoutbound");
        DeleteRules();
        _logger.Log(LogLevel.Information, "Kill switch deactivated.");
    }

    public void AddServerIp(string vpnServerIp)
    {
        AddRule($"remoteip={vpnServerIp}");
    }

    /// <summary>
    /// netsh lists the rules of that name, or says in the system's language that none match.
    /// </summary>
    public bool IsKillSwitchActive()
    {
        return _netshService.ExecuteCommandWithOutput($"advfirewall firewall show rule name=\"{RuleName}\"").Contains(RuleName);
    }

    private void AddRule(string addresses)
    {
        _netshService.ExecuteCommand($"advfirewall firewall add rule name=\"{RuleName}\" dir=out action=allow {addresses}");
    }

    /// <summary>
    /// netsh fails when no rule has the name, so the exit code is not checked.
    /// </summary>
    private void DeleteRules()
    {
        _netshService.ExecuteCommandWithOutput($"advfirewall firewall delete rule name=\"{RuleName}\"");
    }
}
