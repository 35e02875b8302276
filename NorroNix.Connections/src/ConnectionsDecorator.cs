/*
 * Sends each VPN-manager operation to one concrete handler, chosen by the protocol currently held
 * in settings. Every call gets all registered IVpnConnectionManager services from the provider and
 * drops the decorator's own type. It then picks the handler whose exact runtime type fits the
 * protocol: IKEv2ConnectionManager for IKEv2 and L2TP, and ElectraConnectionManager for Auto and
 * WireGuard. Nothing is cached between calls, so the only shared state is the three injected
 * services. The protocol is read again on each call, so a connect and a later disconnect reach the
 * same handler only if the setting has not changed in between.
 */
using NorroNix.Connections.Electra;
using NorroNix.Connections.IKEv2;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NorroNix.Connections;

/// <summary>
/// Routes every IVpnConnectionManager call to the handler matching the protocol in settings. Every
/// method catches all exceptions and logs them; ConnectAsync then rethrows, so the caller reports
/// a failed connect, and the others return false, an empty string or nothing.
/// </summary>
internal class ConnectionsDecorator : IVpnConnectionManager
{
    private readonly ILogger<ConnectionsDecorator> _logger;
    /// <summary>
    /// Handlers are resolved from the provider at call time rather than injected as a collection.
    /// The decorator is itself registered as IVpnConnectionManager, so taking all of them through
    /// the constructor would make it depend on itself.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Read on every call, so a protocol change takes effect on the next call without recreating
    /// this object.
    /// </summary>
    private readonly ISettingsService _settingsService;

    public ConnectionsDecorator(ISettingsService settingsService, IServiceProvider serviceProvider, ILogger<ConnectionsDecorator> logger)
    {
        _settingsService = settingsService;
        _serviceProvider = serviceProvider;
        _logger = logger;
    }

    public bool CheckForActiveConnection()
    {
        try
        {
            // Without this filter the list would always hold at least a decorator instance, and
            // the empty check below could never fire.
            var connManagerList = _serviceProvider.GetServices<IVpnConnectionManager>().Where(s => s.GetType() != typeof(ConnectionsDecorator)).ToList();

            if (connManagerList.Count == 0)
            {
                return false;
            }

            // Matching uses exact GetType equality, so a subclass of either handler is not found;
            // with L2TP selected, for example, the IKEv2ConnectionManager instance answers. The
            // null-forgiving ! means an absent handler throws NullReferenceException, which the
            // catch turns into false, as it does the NotImplementedException for an unlisted
            // protocol.
            return _settingsService.VpnProtocolType switch
            {
                VpnProtocolTypeEnum.IKEv2 => connManagerList.FirstOrDefault(s => s.GetType() == typeof(IKEv2ConnectionManager))!.CheckForActiveConnection(),
                VpnProtocolTypeEnum.Auto or VpnProtocolTypeEnum.WireGuard => connManagerList.FirstOrDefault(s => s.GetType() == typeof(ElectraConnectionManager))!.CheckForActiveConnection(),
                VpnProtocolTypeEnum.L2TP => connManagerList.FirstOrDefault(s => s.GetType() == typeof(IKEv2ConnectionManager))!.CheckForActiveConnection(),
                _ => throw new NotImplementedException(),
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"{nameof(CheckForActiveConnection)}: Unexpected error occured.");
            return false;
        }
    }

    public async Task ConnectAsync(ConnectionInfo connectionInfo, CancellationToken token)
    {
        try
        {
            var connManagerList = _serviceProvider.GetServices<IVpnConnectionManager>().Where(s => s.GetType() != typeof(ConnectionsDecorator)).ToList();

            if (connManagerList.Count == 0)
            {
                return;
            }

            // Unlike the query methods, an unlisted protocol matches no case here and the method
            // returns without connecting or throwing; a handler that is not registered is likewise
            // skipped without a log entry.
            switch (_settingsService.VpnProtocolType)
            {
                case VpnProtocolTypeEnum.IKEv2:
                    var ikev2ConnMan = connManagerList.FirstOrDefault(s => s.GetType() == typeof(IKEv2ConnectionManager));
                    if (ikev2ConnMan != null)
                    {
                        await ikev2ConnMan.ConnectAsync(connectionInfo, token);
                    }
                    break;

                case VpnProtocolTypeEnum.Auto:
                case VpnProtocolTypeEnum.WireGuard:
                    var electraConnMan = connManagerList.FirstOrDefault(s => s.GetType() == typeof(ElectraConnectionManager));
                    if (electraConnMan != null)
                    {
                        await electraConnMan.ConnectAsync(connectionInfo, token);
                    }
                    break;

                // L2TP shares the IKEv2 handler, the same as in every other method of this class.
                case VpnProtocolTypeEnum.L2TP:
                    var l2tpConnMan = connManagerList.FirstOrDefault(s => s.GetType() == typeof(IKEv2ConnectionManager));
                    if (l2tpConnMan != null)
                    {
                        await l2tpConnMan.ConnectAsync(connectionInfo, token);
                    }
                    break;
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"{nameof(ConnectAsync)}: Unexpected error occured.");
            // A bare throw keeps the original exception and its stack trace after logging. An
            // OperationCanceledException from the handler is also logged here before it reaches
            // the caller.
            throw;
        }
    }

    public async Task DisconnectAsync()
    {
        try
        {
            var connManagerList = _serviceProvider.GetServices<IVpnConnectionManager>().Where(s => s.GetType() != typeof(ConnectionsDecorator)).ToList();

            if (connManagerList.Count == 0)
            {
                return;
            }

            // Same dispatch as ConnectAsync: an unlisted protocol or a missing handler ends the
            // method without doing anything.
            switch (_settingsService.VpnProtocolType)
            {
                case VpnProtocolTypeEnum.IKEv2:
                    var ikev2ConnMan = connManagerList.FirstOrDefault(s => s.GetType() == typeof(IKEv2ConnectionManager));
                    if (ikev2ConnMan != null)
                    {
                        await ikev2ConnMan.DisconnectAsync();
                    }
                    break;

                case VpnProtocolTypeEnum.Auto:
                case VpnProtocolTypeEnum.WireGuard:
                    var electraConnMan = connManagerList.FirstOrDefault(s => s.GetType() == typeof(ElectraConnectionManager));
                    if (electraConnMan != null)
                    {
                        await electraConnMan.DisconnectAsync();
                    }
                    break;

                case VpnProtocolTypeEnum.L2TP:
                    var l2tpConnMan = connManagerList.FirstOrDefault(s => s.GetType() == typeof(IKEv2ConnectionManager));
                    if (l2tpConnMan != null)
                    {
                        await l2tpConnMan.DisconnectAsync();
                    }
                    break;
            }
        }
        catch (Exception ex)
        {
            // The exception stops here, so the caller's await completes normally and cannot tell a
            // failed disconnect from a successful one.
            _logger.LogError(ex, $"{nameof(DisconnectAsync)}: Unexpected error occured.");
        }
    }

    public string GetConnectedInterfaceName()
    {
        try
        {
            var connManagerList = _serviceProvider.GetServices<IVpnConnectionManager>().Where(s => s.GetType() != typeof(ConnectionsDecorator)).ToList();

            if (connManagerList.Count == 0)
            {
                return string.Empty;
            }

            // These lookups use ?. instead of !, so a missing handler yields null from the switch
            // rather than an exception. Only an unlisted protocol reaches the catch and becomes an
            // empty string.
            return _settingsService.VpnProtocolType switch
            {
                VpnProtocolTypeEnum.IKEv2 => connManagerList.FirstOrDefault(s => s.GetType() == typeof(IKEv2ConnectionManager))?.GetConnectedInterfaceName(),
                VpnProtocolTypeEnum.Auto or VpnProtocolTypeEnum.WireGuard => connManagerList.FirstOrDefault(s => s.GetType() == typeof(ElectraConnectionManager))?.GetConnectedInterfaceName(),
                VpnProtocolTypeEnum.L2TP => connManagerList.FirstOrDefault(s => s.GetType() == typeof(IKEv2ConnectionManager))?.GetConnectedInterfaceName(),
                _ => throw new NotImplementedException(),
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"{nameof(GetConnectedInterfaceName)}: Unexpected error occured.");
            return string.Empty;
        }
    }

    public string GetConnectedServerIp()
    {
        try
        {
            var connManagerList = _serviceProvider.GetServices<IVpnConnectionManager>().Where(s => s.GetType() != typeof(ConnectionsDecorator)).ToList();

            if (connManagerList.Count == 0)
            {
                return string.Empty;
            }

            // Same routing as GetConnectedInterfaceName: IKEv2 and L2TP read from the IKEv2
            // handler, Auto and WireGuard from the Electra one.
            return _settingsService.VpnProtocolType switch
            {
                VpnProtocolTypeEnum.IKEv2 => connManagerList.FirstOrDefault(s => s.GetType() == typeof(IKEv2ConnectionManager))?.GetConnectedServerIp(),
                VpnProtocolTypeEnum.Auto or VpnProtocolTypeEnum.WireGuard => connManagerList.FirstOrDefault(s => s.GetType() == typeof(ElectraConnectionManager))?.GetConnectedServerIp(),
                VpnProtocolTypeEnum.L2TP => connManagerList.FirstOrDefault(s => s.GetType() == typeof(IKEv2ConnectionManager))?.GetConnectedServerIp(),
                _ => throw new NotImplementedException(),
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"{nameof(GetConnectedServerIp)}: Unexpected error occured.");
            return string.Empty;
        }
    }

    public string GetHostAddress()
    {
        try
        {
            var connManagerList = _serviceProvider.GetServices<IVpnConnectionManager>().Where(s => s.GetType() != typeof(ConnectionsDecorator)).ToList();

            if (connManagerList.Count == 0)
            {
                return string.Empty;
            }

            // Here too a missing handler gives null through ?., while the catch covers only
            // failures inside the chosen handler or an unlisted protocol.
            return _settingsService.VpnProtocolType switch
            {
                VpnProtocolTypeEnum.IKEv2 => connManagerList.FirstOrDefault(s => s.GetType() == typeof(IKEv2ConnectionManager))?.GetHostAddress(),
                VpnProtocolTypeEnum.Auto or VpnProtocolTypeEnum.WireGuard => connManagerList.FirstOrDefault(s => s.GetType() == typeof(ElectraConnectionManager))?.GetHostAddress(),
                VpnProtocolTypeEnum.L2TP => connManagerList.FirstOrDefault(s => s.GetType() == typeof(IKEv2ConnectionManager))?.GetHostAddress(),
                _ => throw new NotImplementedException(),
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"{nameof(GetHostAddress)}: Unexpected error occured.");
            return string.Empty;
        }
    }
}
