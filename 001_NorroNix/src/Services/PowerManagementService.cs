using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Services;
using NorroNix.WindowsProcessor;
using NorroNix.WindowsProcessor.WinApi;
using Microsoft.Extensions.Logging;
using System.Net.NetworkInformation;

namespace NorroNix.Services;

public class PowerManagementService : IPowerManagementService
{
    /// <summary>
    /// This value is passed to PowerRegisterSuspendResumeNotification as its flags argument.
    /// </summary>
    private const int DeviceNotifyCallbackValue = 2;
    private readonly IAnalyticsService _analyticsService;
    private readonly IMessageBus _messageBus;
    private readonly IPingService _pingService;
    private readonly IVpnConnectionManager _vpnConnectionManager;
    private readonly ILogger<PowerManagementService> _logger;
    private IntPtr _handle;
    private bool _isReconnectNeeded;
    /// <summary>
    /// The delegate is kept in a field so the garbage collector does not collect it while native
    /// code still holds the callback.
    /// </summary>
    private DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS _recipient;

    public PowerManagementService(
        IMessageBus messageBus,
        IVpnConnectionManager vpnConnectionManager,
        IAnalyticsService analyticsService,
        IPingService pingService,
        ILogger<PowerManagementService> logger)
    {
        _messageBus = messageBus;
        _vpnConnectionManager = vpnConnectionManager;
        _analyticsService = analyticsService;
        _pingService = pingService;
        _logger = logger;
    }

    public void Register()
    {
        _recipient = new DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
        {
            Callback = new DeviceNotifyCallbackRoutine(DeviceNotifyCallback),
            Context = IntPtr.Zero
        };
        IntPtr recipient = IntPtr.Zero;
        // A nonzero return means registration failed; _handle stays zero and UnRegister then does
        // nothing.
        if (WinApi.PowerRegisterSuspendResumeNotification(DeviceNotifyCallbackValue, ref _recipient, ref recipient) != 0)
        {
            return;
        }

        _handle = recipient;
    }

    public void UnRegister()
    {
        if (_handle == IntPtr.Zero)
        {
            return;
        }

        WinApi.PowerSettingUnregisterNotification(_handle);
    }

    private int DeviceNotifyCallback(IntPtr context, PowerStates state, IntPtr setting)
    {
        switch (state)
        {
            case PowerStates.ResumeAutomatic:
                // ReconnectVpn is not awaited, so the callback returns 0 at once while the
                // reconnect check runs on its own.
                ReconnectVpn();
                break;

            case PowerStates.SystemSuspend:
                // Whether a connection was active at suspend decides if a reconnect is attempted
                // after resume.
                _isReconnectNeeded = _vpnConnectionManager.CheckForActiveConnection();
                break;

            case PowerStates.ResumeSuspend:
                break;

            case PowerStates.PowerStatusChanged:
                break;

            case PowerStates.PowerSettingChanged:
                break;
        }

        return 0;
    }

    private async Task ReconnectVpn()
    {
        try
        {
            if (_vpnConnectionManager.CheckForActiveConnection())
            {
                var ip = _vpnConnectionManager.GetHostAddress();

                var isInternetAccessible = false;

                if (!string.IsNullOrEmpty(ip))
                {
                    // Up to three pings of 2000 ms each; a single success means the tunnel still
                    // works and nothing is reconnected.
                    for (var i = 0; i < 3; i++)
                    {
                        // Try to ping VPN server
                        var status = await _pingService.SendPingAsync(ip, 2000);
                        if (status != IPStatus.Success)
                        {
                            continue;
                        }

                        // If VPN server is available then don't reconnect
                        isInternetAccessible = true;
                        break;
                    }

                    if (isInternetAccessible)
                    {
                        return;
                    }
                }
                else
                {
                    // There is an active vpn connection, but not loaded in connection manager (after restart)
                    return;
                }
            }

            // Reached when no connection is active after resume, or when all three pings failed.
            if (!_isReconnectNeeded)
            {
                return;
            }

            await _messageBus.HandleAsync(new DisconnectVpn());
            await _messageBus.HandleAsync(new ReconnectVpnCommand());
            _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("reconnect_after_sleep")));

            // The flag is cleared only after both commands succeed; an exception leaves it set.
            _isReconnectNeeded = false;
        }
        catch (Exception e)
        {
            // Exceptions are logged and not rethrown, since nothing awaits this task.
            _logger.LogError("Unexpected error occured " + e.Message);
        }
    }
}
