/*
 * Turns kill-switch operations into IPC requests for the worker, sent over the pipe client, and
 * reads back its IpcResponse. Every request goes through SendAsync, which logs a refusal. Enable,
 * change and disable then also publish a failure message that carries the arguments they were
 * given. Requests that carry addresses send the server IP, the interface name, the host address
 * and the local-network-access setting as it stands at that moment.
 */
using Microsoft.Extensions.Logging;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.IPC.Client;
using NorroNix.IPC.Dto;

namespace NorroNix.Domain.Services.Implementations;

/// <summary>
/// Asks the worker service to apply the kill switch. A request the worker refuses is published as
/// the matching Failed* message, which offers the user a retry.
/// </summary>
internal class KillSwitchService : IKillSwitchService
{
    private readonly ILogger<KillSwitchService> _logger;
    private readonly IMessageBus _messageBus;
    private readonly IPipeClient _pipeClient;
    private readonly ISettingsService _settingsService;

    public KillSwitchService(ILogger<KillSwitchService> logger, IMessageBus messageBus, IPipeClient pipeClient,
        ISettingsService settingsService)
    {
        _logger = logger;
        _messageBus = messageBus;
        _pipeClient = pipeClient;
        _settingsService = settingsService;
    }

    /// <summary>
    /// Sent before a reconnect; a refusal is reported by the address change that follows it.
    /// </summary>
    public async Task AddServerIp(string serverIp)
    {
        // The response is not inspected here beyond the warning that SendAsync logs.
        await SendAsync(new IpcRequest(IpcRequestType.AddKillSwitchServerIp) { ServerIp = serverIp });
    }

    public async Task ChangeServerIpAsync(string serverIp, string networkInterfaceName, string hostAddress)
    {
        var response = await SendAsync(new IpcRequest(IpcRequestType.UpdateKillSwitch)
        {
            IpAddress = CreateAddresses(serverIp, networkInterfaceName, hostAddress)
        });
        // A refusal publishes ShowInfoWarning together with the same three values, which are all
        // the call needs to be repeated.
        if (!response.IsSuccess)
        {
            await _messageBus.PublishAsync(new FailedChangeKillSwitchAddress
            {
                Error = response.Error,
                ServerIp = serverIp,
                NetworkInterfaceName = networkInterfaceName,
                HostAddress = hostAddress,
                ShowInfoWarning = true
            });
        }
    }

    public async Task DisableKillSwitchAsync()
    {
        var response = await SendAsync(new IpcRequest(IpcRequestType.DeactivateKillSwitch));
        if (!response.IsSuccess)
        {
            // Disabling carries no address, so only the error is published.
            await _messageBus.PublishAsync(new FailedDisableKillSwitch { Error = response.Error, ShowInfoWarning = true });
        }
    }

    public async Task EnableKillSwitchAsync(string serverIp, string networkInterfaceName, string hostAddress)
    {
        var response = await SendAsync(new IpcRequest(IpcRequestType.ActivateKillSwitch)
        {
            IpAddress = CreateAddresses(serverIp, networkInterfaceName, hostAddress)
        });
        if (!response.IsSuccess)
        {
            await _messageBus.PublishAsync(new FailedEnableKillSwitch
            {
                Error = response.Error,
                ServerIp = serverIp,
                NetworkInterfaceName = networkInterfaceName,
                HostAddress = hostAddress,
                ShowInfoWarning = true
            });
        }
    }

    public async Task<bool> IsKillSwitchActive()
    {
        // Returns the worker's IsKillSwitchActive flag as given; a refused request is logged, and
        // the flag is still read from the response.
        return (await SendAsync(new IpcRequest(IpcRequestType.IsKillSwitchActive))).IsKillSwitchActive;
    }

    private IpcRequestIpAddress CreateAddresses(string serverIp, string networkInterfaceName, string hostAddress)
    {
        // IsLocalNetworkAccessible is read on every request, so a change to the setting takes
        // effect on the next enable or address change.
        return new IpcRequestIpAddress
        {
            ServerIp = serverIp,
            NetworkInterfaceName = networkInterfaceName,
            HostAddress = hostAddress,
            IsLocalNetworkAccessible = _settingsService.IsLocalNetworkAccessEnabled
        };
    }

    private async Task<IpcResponse> SendAsync(IpcRequest request)
    {
        // A failure is logged at warning level with the request type and the worker's error, and
        // the response is returned for the caller to act on.
        var response = await _pipeClient.SendRequestAsync(request);
        if (!response.IsSuccess)
        {
            _logger.LogWarning($"Kill switch request {request.Type} failed: {response.Error}");
        }

        return response;
    }
}
