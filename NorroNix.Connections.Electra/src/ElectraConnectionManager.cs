/*
 * Runs one WireGuard VPN session against a server. ConnectAsync registers a fresh public key over
 * HTTPS, hands the returned settings to the tunnel service, pings an address inside the tunnel,
 * and then repeats that check on a timer. The connection state lives in the private fields:
 * ConnectAsync writes it, DisconnectAsync clears it, and the getters and the timer callback read
 * it. DisconnectAsync removes the tunnel and, once connection info is stored, unregisters the same
 * public key. Outcomes are published on the message bus as a connected message, a disconnected
 * message or a CantConnectVpn with a reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Connections.Electra.Dto;
using NorroNix.Connections.Electra.Services.Contracts;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.IPC.Dto;
using Microsoft.Extensions.Logging;

namespace NorroNix.Connections.Electra
{
    public class ElectraConnectionManager : IVpnConnectionManager
    {
        private const string Endpoint = "{0}:14551";
        private const string SafeBrowsePlusBlock = "sbpb";
        private const string SafeBrowsePlusDetect = "sbpd";
        private const string NorroNixElectra = "NorroNixElectra";
        private readonly IAuthorizationApi _authorizationApi;
        private readonly IEndpointChecker _endpointChecker;
        private readonly IKeyPairService _keyPairService;
        private readonly ILogger<ElectraConnectionManager> _logger;
        private readonly IMessageBus _messageBus;
        private readonly IVpnProfileService _vpnProfileService;
        private readonly IWireGuardService _wireGuardService;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Set only after the first ping succeeds. CheckForActiveConnection and the timer callback
        /// treat a non-empty value as connected.
        /// </summary>
        private string _connectedServerIp;
        /// <summary>
        /// Address pinged to test the tunnel. It is derived from the first allowed IP at
        /// registration and stays null until then.
        /// </summary>
        private string _connectionCheckIp;
        /// <summary>
        /// Set after the tunnel add step unless that step failed without cancellation.
        /// DisconnectAsync unregisters only while it is set.
        /// </summary>
        private ConnectionInfo _connectionInfo;
        /// <summary>
        /// Timer interval in milliseconds, so 10000 gives one liveness check every 10 seconds.
        /// </summary>
        private readonly int Interval = 10000;
        /// <summary>
        /// Public key sent at registration, kept so that the unregister call sends the same key.
        /// </summary>
        private string _publicKey;
        /// <summary>
        /// Token of the latest ConnectAsync call. The catch block reads it to decide whether a
        /// failure is reported.
        /// </summary>
        private CancellationToken _token;
        /// <summary>
        /// Single-shot timer: TimerElapsed starts it again after each check that finds the link
        /// alive.
        /// </summary>
        private System.Timers.Timer _connectionTimer;

        public ElectraConnectionManager(IKeyPairService keyPairService, ILogger<ElectraConnectionManager> logger,
            IAuthorizationApi authorizationApi, IWireGuardService wireGuardService, IMessageBus messageBus,
            IEndpointChecker endpointChecker, IVpnProfileService vpnProfileService, ISettingsService settingsService)
        {
            _keyPairService = keyPairService;
            _logger = logger;
            _authorizationApi = authorizationApi;
            _wireGuardService = wireGuardService;
            _messageBus = messageBus;
            _endpointChecker = endpointChecker;
            _vpnProfileService = vpnProfileService;
            _settingsService = settingsService;
        }

        /// <summary>
        /// Connected means the initial ping succeeded and no disconnect has run since. A registered
        /// tunnel that has not yet answered a ping counts as not connected.
        /// </summary>
        public bool CheckForActiveConnection()
        {
            return !string.IsNullOrEmpty(_connectedServerIp);
        }

        public async Task ConnectAsync(ConnectionInfo connectionInfo, CancellationToken token)
        {
            _token = token;

            // Nothing is registered yet at this point, so a cancelled call just returns without
            // undoing anything.
            if (token.IsCancellationRequested)
            {
                _logger.LogInformation("Failed to ConnectAsync, action canceled by user.");
                return;
            }

            try
            {
            // Returns null on cancellation, on null connection info or on a failed registration.
            // Invalid generated keys throw and land in the catch below.
            var configuration = await CreateWireGuardConfiguration(connectionInfo, _token);
            if (configuration == null)
            {
                if (_token.IsCancellationRequested) return;

                await _messageBus.PublishAsync(
                    new CantConnectVpn(CantConnectReason.FailedToCreateWireGuardConfiguration)
                    {
                        ProtocolName = NorroNixElectra,
                        ServerName = connectionInfo?.ServerName
                    });
                return;
            }
                // Add itself removes a tunnel it built and returns false when cancellation arrives
                // during the request.
                var result = await _wireGuardService.Add(configuration, _token);

                // When Add failed because of cancellation, nothing is reported and execution falls
                // through. The ping loop sees the cancelled token and returns false, and
                // DisconnectAsync then unregisters the key.
                if (!result && !_token.IsCancellationRequested)
                {
                    await _messageBus.PublishAsync(
                        new CantConnectVpn(CantConnectReason.FailedToCreateWireGuardTunnel)
                        {
                            ProtocolName = NorroNixElectra,
                            ServerName = connectionInfo.ServerName
                        });
                    return;
                }

                // Stored before the cancel and ping checks so that the DisconnectAsync calls below
                // can unregister the key registered for this attempt.
                _connectionInfo = connectionInfo;

                // The tunnel is up but the user cancelled, so it is torn down and unregistered
                // instead of being reported as connected.
                if (result && _token.IsCancellationRequested)
                {
                    _logger.LogInformation("WireGuard connection canceled by user.");
                    await DisconnectAsync();
                    return;
                }

                // Up to 15 ping attempts. The server IP, which marks the session active, is
                // recorded only if one of them succeeds.
                if (await IsConnectionAlive(_token))
                {
                    _connectedServerIp = connectionInfo.ServerIp;
                    await _messageBus.PublishAsync(new VpnConnectedMessage(NorroNixElectra, connectionInfo));

                    StartListeningEndpoint(Interval);

                    _logger.LogInformation($"WireGuard {NorroNixElectra} connected.");
                    _logger.LogInformation("Connection established with server :" + _connectionInfo.ServerName
                                        + ", server ip: " + _connectionInfo.ServerIp);
                    return;
                }

                _logger.LogInformation("WireGuard initial ping failed, disconnecting.");
                await DisconnectAsync();
                if (!_token.IsCancellationRequested)
                {
                    await _messageBus.PublishAsync(
                        new CantConnectVpn(CantConnectReason.InitialPingFailed, connectionInfo.ServerIp)
                        {
                            ProtocolName = NorroNixElectra,
                            ServerName = connectionInfo.ServerName
                        });
                }
            }
            catch (Exception ex)
            {
                // Any exception while connecting tears down whatever part of the tunnel was
                // created and reports the failure, unless the user cancelled.
                _logger.LogInformation("Failed to connect to WireGuard: " + ex.Message);
                await DisconnectAsync();
                if (!_token.IsCancellationRequested)
                {
                    await _messageBus.PublishAsync(new CantConnectVpn(CantConnectReason.ConnectError, ex.Message)
                    {
                        ProtocolName = NorroNixElectra,
                        ServerName = connectionInfo?.ServerName
                    });
                }
            }
        }

        /// <summary>
        /// Stops the periodic check first so that no new timer check starts during teardown.
        /// </summary>
        public async Task DisconnectAsync()
        {
            try
            {
                _connectionTimer?.Stop();

                // Without stored connection info there is nothing to unregister, so only the
                // tunnel is removed and the other fields keep their values.
                if (_connectionInfo == null)
                {
                    await _wireGuardService.Remove();
                    return;
                }

                await _wireGuardService.Remove();

                // Sends the user name, profile and stored public key but no password.
                // CancellationToken.None lets the call run even when the connect token is
                // cancelled. A null reply is not checked, so teardown continues either way.
                await _authorizationApi.RegisterClientAsync(
                    new RegisterRequest
                    {
                        Username = _connectionInfo.Credentials.UserName,
                        Profile = SetVpnProfile(_connectionInfo.ServerIp),
                        PublicKey = _publicKey
                    },
                    string.Format(Endpoint, _connectionInfo.ServerIp) + "/v1/unregister", CancellationToken.None);

                await _messageBus.PublishAsync(new VpnDisconnectedMessage(NorroNixElectra));

                // Clearing the server IP makes CheckForActiveConnection false and stops the timer
                // callback from restarting the timer.
                _connectedServerIp = _connectionCheckIp = _publicKey = null;
                _connectionInfo = null;

                _logger.LogInformation($"WireGuard {NorroNixElectra} disconnected.");
            }
            catch (Exception ex)
            {
                // Exceptions from removal, unregistering or publishing are logged and swallowed,
                // so callers never see them. The steps after the failing one, including the state
                // clearing, are skipped.
                _logger.LogInformation("Failed to delete config file: " + ex.Message);
            }
        }

        public string GetConnectedInterfaceName()
        {
            return NorroNixElectra;
        }

        public string GetConnectedServerIp()
        {
            // Returns an empty string, never null, when there is no active connection.
            if (!CheckForActiveConnection()) return string.Empty;

            return _connectedServerIp ?? string.Empty;
        }
        /// <summary>
        /// May be null before a registration has succeeded and after a full disconnect.
        /// </summary>
        public string GetHostAddress()
        {
            return _connectionCheckIp;
        }

        /// <summary>
        /// Returns null on cancellation, on null connection info or on a failed registration. A
        /// blank generated key throws instead of returning null.
        /// </summary>
        private async Task<IpcRequestWireGuardConfiguration> CreateWireGuardConfiguration(
            ConnectionInfo connectionInfo, CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                _logger.LogInformation("Failed to CreateWireGuardConfiguration, action canceled by user.");
                return null;
            }

            if (connectionInfo == null) return null;

            // A new key pair is made for each attempt. Only the public half is sent to the server;
            // the private half goes only into the local configuration.
            var keys = GenerateKeyPair();
            var request = new RegisterRequest
            {
                Password = connectionInfo.Credentials.Password,
                Username = connectionInfo.Credentials.UserName,
                Profile = SetVpnProfile(connectionInfo.ServerIp),
                PublicKey = keys.Public
            };
            var registerResponse = await _authorizationApi.RegisterClientAsync(
                request,
                string.Format(Endpoint, connectionInfo.ServerIp) + "/v1/register",
                token
            );
            if (registerResponse == null)
            {
                _logger.LogInformation("Failed to register WireGuard client.");
                return null;
            }

            _connectionCheckIp = string.Join('.', registerResponse.AllowedIps[0].Split('.').SkipLast(2)) + ".0.0";
            // Saved only after a successful registration, for the later unregister call.
            _publicKey = keys.Public;
            // The local network setting is read on each connect, so a change takes effect on the
            // next connection.
            return new IpcRequestWireGuardConfiguration
            {
                PrivateKey = keys.Private,
                ServerIp = connectionInfo.ServerIp,
                AllowedIps = registerResponse.AllowedIps,
                Dns = registerResponse.Dns,
                Port = registerResponse.Port,
                PublicKey = registerResponse.PublicKey,
                IsLocalNetworkAccessible = _settingsService.IsLocalNetworkAccessEnabled
            };
        }

        /// <summary>
        /// A blank key throws ArgumentException, which ConnectAsync's catch turns into a
        /// ConnectError report.
        /// </summary>
        private KeyPair GenerateKeyPair()
        {
            var keys = _keyPairService.Generate();
            KeysShouldNotBeNullOrEmpty(keys);
            return keys;
        }

        /// <summary>
        /// Pings the check address up to 15 times, passing 1000 to the checker, with no delay
        /// between tries. It stops early on the first success, and cancellation is checked only
        /// before each try.
        /// </summary>
        private async Task<bool> IsConnectionAlive(CancellationToken token)
        {
            var counter = 0;
            while (counter < 15)
            {
                if (token.IsCancellationRequested)
                {
                    _logger.LogInformation("WireGuard ping canceled by user.");
                    return false;
                }

                if (await _endpointChecker.IsPingSuccess(_connectionCheckIp, 1000))
                    return true;

                counter++;
            }

            return false;
        }
        private void KeysShouldNotBeNullOrEmpty(KeyPair keys)
        {
            if (string.IsNullOrWhiteSpace(keys.Public) || string.IsNullOrWhiteSpace(keys.Private))
                throw new ArgumentException("Keys should not be null or empty string.", nameof(keys));
        }

        /// <summary>
        /// Maps the current profile to the string the server receives: Ip sends the server IP
        /// itself, the two SafeBrowsePlus profiles send their short codes, and any other value
        /// sends an empty string.
        /// </summary>
        private string SetVpnProfile(string connectionInfoServerIp)
        {
            var vpnProfile = _vpnProfileService.GetVpnProfile();
            switch (vpnProfile)
            {
                case VpnProfile.Ip:
                    return connectionInfoServerIp;
                case VpnProfile.SafeBrowsePlusBlock:
                    return SafeBrowsePlusBlock;
                case VpnProfile.SafeBrowsePlusDetect:
                    return SafeBrowsePlusDetect;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// AutoReset false makes the timer fire once per Start. Each connect creates a new timer
        /// that replaces the field.
        /// </summary>
        private void StartListeningEndpoint(int interval)
        {
            _connectionTimer = new(interval) { AutoReset = false };
            _connectionTimer.Start();
            _connectionTimer.Elapsed += async (sender, args) => await TimerElapsed();
        }

        /// <summary>
        /// Runs the full 15-try check without cancellation. The server IP and name are copied
        /// before DisconnectAsync clears them, so the lost-connection report still names the
        /// server.
        /// </summary>
        private async Task TimerElapsed()
        {
            if (!await IsConnectionAlive(CancellationToken.None) && !string.IsNullOrEmpty(_connectedServerIp))
            {
                _connectionTimer.Stop();

                var serverIp = _connectedServerIp;
                var serverName = _connectionInfo?.ServerName;

                _logger.LogInformation("Lost connection with server.");
                await DisconnectAsync();

                await _messageBus.PublishAsync(new CantConnectVpn(CantConnectReason.LostConnectionWithServer, serverIp)
                {
                    ProtocolName = NorroNixElectra,
                    ServerName = serverName
                });
                return;
            }

            // A disconnect during the check has cleared the server IP and stopped the timer, so it
            // is not started again.
            if (!string.IsNullOrEmpty(_connectedServerIp))
            {
                _connectionTimer.Start();
            }
        }
    }
}
