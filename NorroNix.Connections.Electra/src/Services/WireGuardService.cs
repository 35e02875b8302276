/*
 * Applies and removes the WireGuard tunnel by sending IPC requests through the pipe client, and
 * runs the tunnel service through the native wrapper. Failures are not thrown: they are logged and
 * published on the message bus as FailedToEnableWireGuard, FailedToDisableWireGuard or
 * FailedToRunWireGuard. When cancellation arrives during the request, Add undoes its own work with
 * Remove.
 */
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Connections.Electra.Services.Contracts;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.IPC.Client;
using NorroNix.IPC.Dto;
using Microsoft.Extensions.Logging;

namespace NorroNix.Connections.Electra.Services
{
    public class WireGuardService : IWireGuardService
    {
        private readonly IWireGuardApi _wireGuardApi;
        private readonly IMessageBus _messageBus;
        private readonly ILogger<WireGuardService> _logger;
        private readonly IPipeClient _pipeClient;

        public WireGuardService(ILogger<WireGuardService> logger, IPipeClient pipeClient, IMessageBus messageBus, IWireGuardApi wireGuardApi)
        {
            _logger = logger;
            _pipeClient = pipeClient;
            _messageBus = messageBus;
            _wireGuardApi = wireGuardApi;
        }

        /// <summary>
        /// Returns true only when the request succeeded and the token was still not cancelled when
        /// the reply came back.
        /// </summary>
        public async Task<bool> Add(IpcRequestWireGuardConfiguration config, CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return false;
            }

            if (config == null)
                return false;

            
            // The service name matches the connection manager's interface name, and the caller's
            // token travels with the request.
            var request = new IpcRequest(IpcRequestType.SetWireGuardConfiguration)
            {
                Configuration = config,
                ServiceName = "NorroNixElectra",
                CancellationToken = token
            }; 
            
            var result = await _pipeClient.SendRequestAsync(request);

            // A configuration applied while the caller cancelled is removed so that no tunnel is
            // left behind. No failure message is published in this case.
            if (token.IsCancellationRequested)
            {
                await Remove();
                return false;
            }

            if (result.IsSuccess)
            {
                return true;
            }

            _logger.LogWarning(
                "Failed create wire guard tunnel: " + result.Error);

            await _messageBus.PublishAsync(new FailedToEnableWireGuard
            {
                Error = result.Error
            });

            return false;
        }

        /// <summary>
        /// Sends a removal request with no configuration. A failed reply is reported but never
        /// thrown, so DisconnectAsync goes on to unregister.
        /// </summary>
        public async Task Remove()
        {
            var result = await _pipeClient.SendRequestAsync(new IpcRequest(IpcRequestType.RemoveWireGuardConfiguration));

            if (!result.IsSuccess)
            {
                _logger.LogWarning("Failed remove wire guard tunnel'" + result.Error + "'");

                await _messageBus.PublishAsync(new FailedToDisableWireGuard
                {
                    Error = result.Error
                });
            }
        }

        /// <summary>
        /// The bool returned by the native call is ignored; only an exception counts as a failure.
        /// </summary>
        public async Task Run([MarshalAs(UnmanagedType.LPWStr)] string configFile)
        {
            try
            {
                _wireGuardApi.Run(configFile);
            }
            catch (Exception ex)
            {
                _logger.LogWarning("Failed run wire guard service'" + ex.Message + "'");

                await _messageBus.PublishAsync(new FailedToRunWireGuard
                {
                    Error = ex.Message
                });
            }
        }
    }
}
