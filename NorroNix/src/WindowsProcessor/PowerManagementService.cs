/*
 * Subscribes to Windows suspend and resume notifications and reconnects the VPN after wake-up if
 * it was connected before sleep. Register hands the OS a callback through WinApi and keeps the
 * returned handle for UnRegister. On suspend the callback records whether a connection is active.
 * On automatic resume it starts ReconnectVpn, which pings the host and reconnects over the message
 * bus only when needed.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Services;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace NorroNix.WindowsProcessor
{
    public class PowerManagementService : IPowerManagementService
    {
        /// <summary>
        /// Tells PowerRegisterSuspendResumeNotification that the recipient is a callback structure
        /// rather than a window handle.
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
        /// Held in a field so the delegate inside stays reachable for as long as the OS may call
        /// it.
        /// </summary>
        private WinApi.DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS _recipient;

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
            _recipient = (new WinApi.DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS()
            {
                Callback = DeviceNotifyCallback,
                Context = IntPtr.Zero
            });

            var handle = IntPtr.Zero;
            var status = WinApi.PowerRegisterSuspendResumeNotification(DeviceNotifyCallbackValue, ref _recipient, ref handle);
            // A status of 0 means success; on failure _handle stays zero, so UnRegister does
            // nothing.
            if (status == 0)
            {
                _handle = handle;
            }
        }

        public void UnRegister()
        {
            if (_handle == IntPtr.Zero)
            {
                return;
            }

            WinApi.PowerUnregisterSuspendResumeNotification(_handle);
        }

        private int DeviceNotifyCallback(IntPtr context, PowerStates state, IntPtr setting)
        {
            switch (state)
            {
                case PowerStates.SystemSuspend:
                    {
                        // Captured before sleep, since after wake the connection may already be
                        // gone; ReconnectVpn relies on this flag to decide whether to reconnect.
                        _isReconnectNeeded = _vpnConnectionManager.CheckForActiveConnection();
                        break;
                    }

                case PowerStates.ResumeSuspend:
                    {
                        break;
                    }

                case PowerStates.PowerStatusChanged:
                    {
                        break;
                    }

                case PowerStates.ResumeAutomatic:
                    {
                        // The callback returns at once instead of waiting; ReconnectVpn catches
                        // and logs its own exceptions.
                        _ = ReconnectVpn(); // no await required
                        break;
                    }

                case PowerStates.PowerSettingChanged:
                    {
                        break;
                    }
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

                    if (!string.IsNullOrEmpty(ip))
                    {
                        // Up to three pings with a 2000 timeout; the first success means the
                        // tunnel still works and nothing more is done.
                        for (int i = 0; i < 3; i++)
                        {
                            if (await _pingService.SendPingAsync(ip, 2000) == System.Net.NetworkInformation.IPStatus.Success)
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        // An active connection with no host address ends the attempt without
                        // reconnecting.
                        return;
                    }
                }

                // Reached when no connection is active or all three pings failed; it reconnects
                // only if a connection was active at suspend.
                if (_isReconnectNeeded)
                {
                    // Disconnect comes before reconnect, and the flag is cleared only after both
                    // finish, so an exception leaves it set for the next resume.
                    await _messageBus.HandleAsync(new DisconnectVpn());
                    await _messageBus.HandleAsync(new ReconnectVpnCommand());
                    _analyticsService.RecordEvent(new AnalyticsEvent("reconnect_after_sleep"));
                    _isReconnectNeeded = false;
                }
            }
            catch (Exception e)
            {
                _logger.LogError("Unexpected error occured " + e.Message);
            }
        }
    }
}
