/*
 * Handles the VPN connect, reconnect, disconnect and kill-switch-setting commands that arrive on
 * the message bus. Each command becomes calls on the connection manager and kill switch service,
 * and outcomes go back out as published messages, never as return values. A connect request passes
 * through checks in a fixed order (root certificate, first-connection action, other-VPN and
 * address-range notices, user details, data cap) before server connection info is resolved and the
 * tunnel is opened. The kill switch is kept in step with the tunnel: it is enabled or retargeted
 * after a connect, disabled after a disconnect, and re-evaluated when its setting changes. Errors
 * in every handler are logged and recorded with analytics rather than rethrown.
 */
using System;
using System.Threading;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Extensions;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;
using NorroNix.Resources.Properties;

namespace NorroNix.Domain.Messaging.CommandHandlers;

#pragma warning disable CA1506 // Avoid excessive class coupling
internal class ConnectionCommandHandler :
    ICommandHandler<ConnectVpn>,
    ICommandHandler<ReconnectVpnCommand>,
    ICommandHandler<DisconnectVpn>,
    ICommandHandler<KillSwitchSettingChanged>
#pragma warning restore CA1506 // Avoid excessive class coupling
{
    /// <summary>
    /// Every dependency is injected once through the constructor and never reassigned, so all four
    /// handlers share the same service instances.
    /// </summary>
    private readonly IAnalyticsService _analyticsService;
    private readonly ICertificateStore _certificateStore;
    private readonly ICustomDataService _customDataService;
    private readonly IDataCapService _dataCapService;
    private readonly IKillSwitchService _killSwitchService;
    private readonly ILocalNetworkService _localNetworkService; 
    private readonly ILogger<ConnectionCommandHandler> _logger;
    private readonly IMessageBus _messageBus;
    private readonly IPreviousConnectionsService _previousConnectionsService;
    private readonly IServerQueryService _serverQueryService;
    private readonly ISettingsService _settingsService;
    private readonly IUserDetailsQueryService _userDetailsQueryService;
    private readonly IVpnConnectionManager _vpnConnectionManager;

    public ConnectionCommandHandler(
        ILogger<ConnectionCommandHandler> logger,
        IMessageBus messageBus,
        IUserDetailsQueryService userDetailsQueryService,
        IServerQueryService serverQueryService,
        IVpnConnectionManager vpnConnectionManager,
        IPreviousConnectionsService previousConnectionsService,
        IAnalyticsService analyticsService,
        ISettingsService settingsService,
        IKillSwitchService killSwitchService,
        IDataCapService dataCapService,
        ILocalNetworkService localNetworkService,
        ICertificateStore certificateStore,
        ICustomDataService customDataService)
    {
        _logger = logger;
        _messageBus = messageBus;
        _userDetailsQueryService = userDetailsQueryService;
        _serverQueryService = serverQueryService;
        _vpnConnectionManager = vpnConnectionManager;
        _previousConnectionsService = previousConnectionsService;
        _analyticsService = analyticsService;
        _settingsService = settingsService;
        _killSwitchService = killSwitchService;
        _dataCapService = dataCapService;
        _localNetworkService = localNetworkService;
        _certificateStore = certificateStore;
        _customDataService = customDataService;
    }

    public async Task HandleAsync(ConnectVpn command)
    {
        // This check runs outside the try block, so a null command throws to the caller instead of
        // being turned into a CantConnectVpn message.
        CommandShouldNotBeNull(command);

        try
        {
            // A missing root certificate stops the attempt before any other work, and the user
            // gets both a CantConnectVpn reason and a dedicated message.
            if (!_certificateStore.IsAtlasRootCertificateInstalled())
            {
                await _messageBus.PublishAsync(new CantConnectVpn(CantConnectReason.RootCertificateMissing));
                await _messageBus.PublishAsync(new RootCertificateMissingMessage());
                _logger.LogInformation("NorroNix Root certificate was not found.");
                return;
            }

            // The first-connection action is sent with HandleAsync and awaited, so it finishes
            // before the checks below begin.
            await _messageBus.HandleAsync(new FirstConnectionActionCommand());
            
            // Both verifications only publish notices and never return a failure, so the
            // connection attempt continues after them either way.
            await VerifyNoOtherVpnConnected();
            await VerifyIpv4AddressRange();

            if (command.CancellationToken.IsCancellationRequested)
                return;

            // The active-connection state is captured before anything is disconnected. It later
            // decides between the data cap check, disconnect-then-connect, and ChangeServerIpAsync
            // versus EnableKillSwitchAsync.
            var isReconnecting = _vpnConnectionManager.CheckForActiveConnection();

            var userDetails = await _userDetailsQueryService
                .ForceGetUserDetailsAsync(command.CancellationToken);
            
            // Missing user details are reported only when the request was not cancelled. If the
            // kill switch is active, the user is first asked whether to turn it off.
            if (userDetails == null && !command.CancellationToken.IsCancellationRequested)
            {
                if (await _killSwitchService.IsKillSwitchActive())
                {
                    await _messageBus.PublishAsync(new InfoDialogMessage
                    {
                        Title = Resources.Properties.Resources.DisableKillSwitchTitle,
                        Message = Resources.Properties.Resources.DisableKillSwitchDescription,
                        PrimaryButtonCallback = async () =>
                        {
                            await _killSwitchService.DisableKillSwitchAsync();
                            await _messageBus.PublishAsync(new ConnectCustomServer(command.Server));
                        },
                        SecondaryButtonCallback = async () =>
                        {
                            await _messageBus.PublishAsync(new CancelConnectionMessage());
                        },
                        PrimaryButtonContent = Resources.Properties.Resources.ConnectAnyway,
                        SecondaryButtonContent = Resources.Properties.Resources.Cancel
                    });
                    return;
                }
                
                _logger.LogWarning("User information can not be retrieved.");
                await _messageBus.PublishAsync(new CantConnectVpn(CantConnectReason.NoUserInformation)
                {
                    ProtocolName = _vpnConnectionManager.GetConnectedInterfaceName(),
                    ServerName = command.Server?.Name
                });
                return;
            }

            // The data cap is checked only for a fresh connection. Switching servers while already
            // connected skips it.
            if (!isReconnecting && await _dataCapService.ShouldConnectionBeBlockedAsync(userDetails, command.CancellationToken))
            {
                await _messageBus.PublishAsync(new ConnectionBlocked());
                return;
            }
            
            ConnectionInfo connectionInfo;
            // A null server means no explicit choice, so the best connection for the user's group
            // is requested. A missing user gives group id 0.
            if (command.Server == null)
            {
                connectionInfo = await _serverQueryService.GetBestConnectionInfoAsync(userDetails?.GroupId ?? 0,
                    command.CancellationToken);

                if (connectionInfo != null)
                {
                    // Listeners learn which server was picked automatically. The analytics event
                    // is queued on the thread pool and not awaited, and it marks the source as the
                    // main button.
                    await _messageBus.PublishAsync(new BestConnectionInfoReceivedMessage(connectionInfo.ServerId));
                    Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("vpn_start",
                        new KeyValuePair<string, string>("ServerName", connectionInfo.ServerName),
                        new KeyValuePair<string, string>("VpnSource", "MainButton"),
                        new KeyValuePair<string, string>("ServerIp", connectionInfo.ServerIp),
                        new KeyValuePair<string, string>("ProtocolType", _vpnConnectionManager.GetConnectedInterfaceName())
                        )));
                }
            }
            else
            {
                connectionInfo = await _serverQueryService.GetConnectionInfoAsync(userDetails?.GroupId ?? 0, 
                    command.Server.Id, command.CancellationToken);
                if (connectionInfo != null)
                {
                    // For an explicitly chosen server, the analytics source comes from the
                    // server's group type instead of the fixed main-button value.
                    Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("vpn_start",
                        new KeyValuePair<string, string>("ServerName", command.Server?.Name),
                        new KeyValuePair<string, string>("VpnSource", command.Server.ServerGroupTypeToEventParameter()),
                        new KeyValuePair<string, string>("ServerIp", connectionInfo.ServerIp),
                        new KeyValuePair<string, string>("ProtocolType", _vpnConnectionManager.GetConnectedInterfaceName())
                    )));
                }
            }
            
            // Either lookup can return null. A cancelled request ends quietly; otherwise a
            // NoServerInformation reason is published.
            if (connectionInfo == null)
            {
                if (command.CancellationToken.IsCancellationRequested)
                    return;

                _logger.LogWarning("Server information can not be retrieved.");
                await _messageBus.PublishAsync(new CantConnectVpn(CantConnectReason.NoServerInformation)
                {
                    ProtocolName = _vpnConnectionManager.GetConnectedInterfaceName(),
                    ServerName = command.Server?.Name
                });
                return;
            }
            
            _logger.LogInformation($"Connecting server in location {connectionInfo.ServerName}-{connectionInfo.LocationId}. " +
                                   $"IP:{connectionInfo.ServerIp}.");

            // An existing tunnel is torn down before the new one is opened. With the kill switch
            // on, the new server IP is added to it before ConnectAsync runs.
            if (isReconnecting)
            {
                _logger.LogInformation("Disconnecting previous connection.");
                await _vpnConnectionManager.DisconnectAsync();
                if (_settingsService.IsKillSwitchEnabled)
                {
                    await _killSwitchService.AddServerIp(connectionInfo.ServerIp);
                }
            }

            await _vpnConnectionManager.ConnectAsync(connectionInfo, command.CancellationToken);

            // The interface name and host address are read after ConnectAsync, so they describe
            // the new connection. Reconnecting moves an existing kill switch to the new IP, while
            // a fresh connection enables it.
            if (isReconnecting && _settingsService.IsKillSwitchEnabled)
            {
                await _killSwitchService.ChangeServerIpAsync(connectionInfo.ServerIp, 
                    _vpnConnectionManager.GetConnectedInterfaceName(),
                    _vpnConnectionManager.GetHostAddress());
            }
            else if(_settingsService.IsKillSwitchEnabled)
            {
                await _killSwitchService.EnableKillSwitchAsync(connectionInfo.ServerIp, 
                    _vpnConnectionManager.GetConnectedInterfaceName(),
                    _vpnConnectionManager.GetHostAddress());
            }
        }
        catch (OperationCanceledException) { /* User cancelled the connection task. Do not take any action, do not report */}
        catch (Exception e)
        {
            // Every other exception is logged and recorded before the user-facing reason is
            // chosen.
            _logger.LogError(e, $"Failed to connect VPN. ProtocolType {_vpnConnectionManager.GetConnectedInterfaceName()}");
            await _analyticsService.RecordExceptionAsync(e).ConfigureAwait(false);
            
            // A Win32Exception is reported as a Ras reason carrying its message and native error
            // code, even if cancellation was requested. Other exceptions are suppressed once
            // cancellation is requested.
            if (e is Win32Exception exception)
            {
                await _messageBus.PublishAsync(new CantConnectVpn(CantConnectReason.Ras, exception.Message, exception.NativeErrorCode)
                {
                    ProtocolName = _vpnConnectionManager.GetConnectedInterfaceName(),
                    ServerName = command.Server?.Name
                });
            }
            else
            {
                if(command.CancellationToken.IsCancellationRequested)
                    return;
                
                await _messageBus.PublishAsync(new CantConnectVpn(CantConnectReason.Unknown, e.Message)
                {
                    ProtocolName = _vpnConnectionManager.GetConnectedInterfaceName(),
                    ServerName = command.Server?.Name
                });
            }
        }
    }

    /// <summary>
    /// Hands the last connected server back to the bus as ConnectCustomServer. The shown code does
    /// not check that value, so whatever the lookup returns is published as is.
    /// </summary>
    public async Task HandleAsync(ReconnectVpnCommand command)
    {
        try
        {
            var server = await _previousConnectionsService.GetLastConnectedServerAsync();

            await _messageBus.PublishAsync(new ConnectCustomServer(server));
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to reconnect previous VPN connection.");
            await _analyticsService.RecordExceptionAsync(e).ConfigureAwait(false);
        }
    }

    public async Task HandleAsync(DisconnectVpn command)
    {
        try
        {
            // With the kill switch on and no active tunnel, the handler returns at once: nothing
            // is disconnected, the kill switch stays as it is, and no analytics event is recorded.
            // With the kill switch off, the disconnect runs even without an active tunnel.
            if (_settingsService.IsKillSwitchEnabled && !_vpnConnectionManager.CheckForActiveConnection())
                return;

            _logger.LogInformation("Disconnecting VPN connection.");
            await _vpnConnectionManager.DisconnectAsync();
            // The kill switch is disabled only after the tunnel is down.
            if (_settingsService.IsKillSwitchEnabled)
            {
                await _killSwitchService.DisableKillSwitchAsync();
            }

            Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("vpn_disconnect")));
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to disconnect VPN connection.");
            await _analyticsService.RecordExceptionAsync(e).ConfigureAwait(false);
        }
    }

    public async Task HandleAsync(KillSwitchSettingChanged message)
    {      
        try
        {
            
            // The kill switch is enabled only when the setting is on and a tunnel exists. Every
            // other case, including the setting turned on while disconnected, calls
            // DisableKillSwitchAsync.
            if (_settingsService.IsKillSwitchEnabled && _vpnConnectionManager.CheckForActiveConnection())
            {
                var serverIp = _vpnConnectionManager.GetConnectedServerIp();
                // A blank server IP leaves the kill switch untouched. It is neither enabled nor
                // disabled.
                if (string.IsNullOrWhiteSpace(serverIp))
                    return;
                await _killSwitchService.EnableKillSwitchAsync(serverIp, 
                    _vpnConnectionManager.GetConnectedInterfaceName(),
                    _vpnConnectionManager.GetHostAddress());
                return;
            }
            
            await _killSwitchService.DisableKillSwitchAsync();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to enable/disable kill switch on setting changed.");
            await _analyticsService.RecordExceptionAsync(e).ConfigureAwait(false);
        }
    }
    
    private void CommandShouldNotBeNull(ConnectVpn command)
    {
        if (command == null)
        {
            throw new ArgumentNullException(nameof(command));
        }
    }

    /// <summary>
    /// The check runs only when the connected interface name matches the IKEv2 connection string
    /// exactly. An invalid local IPv4 address then raises NonRfcIpRangeMessage, unless the user's
    /// remembered choice is NonRfcIpRangeDetected.
    /// </summary>
    private async Task VerifyIpv4AddressRange()
    {
        if (_vpnConnectionManager.GetConnectedInterfaceName() == "NorroNix IKEv2 Connection")
        {
            if (!_localNetworkService.IsLocalIpv4AddressValid())
            {
                var remembered = await _customDataService.GetAsync<ChoiceToRememberType>(CustomDataName.UserChoiceRemembered);

                if (remembered != ChoiceToRememberType.NonRfcIpRangeDetected)
                {
                    await _messageBus.PublishAsync(new NonRfcIpRangeMessage());
                }
            }
        }
    }

    /// <summary>
    /// The other-VPN check returns a flag and the adapter name. When the flag is set, a view event
    /// is queued without awaiting and the adapter name is published to the user.
    /// </summary>
    private async Task VerifyNoOtherVpnConnected()
    {
        var (connected, name) = _localNetworkService.IsOtherVpnConnected();
        if (connected)
        {
            Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("cant_connect_pop_up_view")));
            await _messageBus.PublishAsync(new OtherVpnConnectedInfoMessage
            {
                AdapterName = name
            });
        }
    }
}
