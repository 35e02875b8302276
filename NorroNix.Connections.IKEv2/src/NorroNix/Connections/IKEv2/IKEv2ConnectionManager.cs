/*
 * Drives one IKEv2 VPN tunnel through Windows RAS under a single fixed phone-book entry name. The
 * constructor subscribes to dialer state changes and to watcher connect and disconnect events, so
 * most bus messages come from those handlers rather than from ConnectAsync itself. ConnectAsync
 * validates its input, writes the entry into the user phone book, applies IPsec and IPv6 route
 * settings through PowerShell, then dials. The resulting connection is cached in _connection,
 * which CheckForActiveConnection, DisconnectAsync and the disconnect handler also set or clear,
 * while _connectionInfo keeps the last accepted request for the Connected report.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Connections.IKEv2.Ras;
using NorroNix.Connections.IKEv2.Ras.Dto;
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.EventArgs;
using NorroNix.Connections.IKEv2.Ras.Factories.Contracts;
using NorroNix.Connections.IKEv2.Ras.Infrastructure;
using NorroNix.Connections.IKEv2.Ras.Services.Contracts;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using Microsoft.Extensions.Logging;

namespace NorroNix.Connections.IKEv2;

public class IKEv2ConnectionManager : IVpnConnectionManager
{
	private readonly ILogger<IKEv2ConnectionManager> _logger;
	private readonly IMessageBus _messageBus;
	private readonly IPhoneBookService _phoneBookService;
	private readonly IPowerShellService _powerShellService;
	private readonly IRasConnectionWatcher _rasConnectionWatcher;
	private readonly IRasDialer _rasDialer;
	private readonly IRasEnumConnections _rasEnumConnections;
	private readonly IRasHangUp _rasHangUpService;
	private readonly IRasGetConnectStatus _statusService;
	private readonly IVpnEntryFactory _vpnEntryFactory;
	/// <summary>
	/// Cached connection, or null when none is known; set by ConnectAsync and
	/// CheckForActiveConnection, cleared by DisconnectAsync and by the watcher's disconnect
	/// handler.
	/// </summary>
	private RasConnectionDto? _connection;
	/// <summary>
	/// Last request that passed validation; nothing here clears it, so any later Connected state
	/// from the dialer is reported with this info.
	/// </summary>
	private ConnectionInfo? _connectionInfo;

	public IKEv2ConnectionManager(
		ILogger<IKEv2ConnectionManager> logger,
		IPhoneBookService phoneBookService,
		IVpnEntryFactory vpnEntryFactory,
		IRasDialer rasDialer,
		IRasConnectionWatcher rasConnectionWatcher,
		IRasEnumConnections rasEnumConnections,
		IMessageBus messageBus,
		IPowerShellService powerShellService,
		IRasGetConnectStatus statusService,
		IRasHangUp rasHangUpService)
	{
		_logger = logger;
		_phoneBookService = phoneBookService;
		_vpnEntryFactory = vpnEntryFactory;
		_rasDialer = rasDialer;
		_rasConnectionWatcher = rasConnectionWatcher;
		_messageBus = messageBus;
		_rasEnumConnections = rasEnumConnections;
		_powerShellService = powerShellService;
		_rasHangUpService = rasHangUpService;
		_statusService = statusService;

		// Handlers are attached before Start, so the watcher already has subscribers when it
		// begins watching.
		_rasDialer.StateChanged += RasDialerStateChanged;
		_rasConnectionWatcher.Connected += ConnectionWatcherConnected;
		_rasConnectionWatcher.Disconnected += RasConnectionWatcherDisconnected;
		_rasConnectionWatcher.Start();
	}

	/// <summary>
	/// Replaces the cache with the first live connection carrying the fixed entry name, or with
	/// null. A connection that is found but not in the Connected state stays cached even though the
	/// method returns false, so a later ConnectAsync will not dial.
	/// </summary>
	public bool CheckForActiveConnection()
	{
		_connection = _rasEnumConnections.EnumerateConnections()
			.FirstOrDefault(s => s.EntryName == "NorroNix IKEv2 Connection");

		if (_connection == null)
		{
			return false;
		}

		var connectionStatus = _statusService.GetConnectionStatus(_connection);

		return connectionStatus.ConnectionState == RasConnectionState.Connected;
	}

	public async Task ConnectAsync(ConnectionInfo connectionInfo, CancellationToken token)
	{
		try
		{
			// A token already canceled ends the call silently, with no bus message.
			if (token.IsCancellationRequested)
			{
				return;
			}

			// host should be set
			if (HostShouldBeSet(connectionInfo.ServerIp))
			{
				await _messageBus.PublishAsync(new CantConnectVpn(CantConnectReason.MissingIp)
				{
					ProtocolName = "NorroNix IKEv2 Connection",
					ServerName = connectionInfo.ServerName
				});

				return;
			}

			if (CredentialsShouldBeSet(connectionInfo.Credentials))
			{
				await _messageBus.PublishAsync(new CantConnectVpn(CantConnectReason.MissingCredential)
				{
					ProtocolName = "NorroNix IKEv2 Connection",
					ServerName = connectionInfo.ServerName
				});

				return;
			}


			// Stored before the cache check, so a call made while a connection is cached only
			// updates the info used by later Connected reports and dials nothing.
			_connectionInfo = connectionInfo;

			if (_connection != null)
			{
				return;
			}

			var phoneBookType = RasPhoneBookType.User;

			var rasEntryDto = _vpnEntryFactory.CreateVpnIkev2Entry("NorroNix IKEv2 Connection",
				connectionInfo.ServerIp, phoneBookType);

			// The entry must exist before the PowerShell commands run, because they address the
			// connection by its entry name; dialing comes last.
			_phoneBookService.CreateOrUpdateEntry(rasEntryDto);
			SetIpSec();
			SetIPv6Route();
			_logger.LogInformation("Ikev2 entry created.");

			_connection = await _rasDialer.ConnectAsync(rasEntryDto, connectionInfo.Credentials, token);
			// The watcher is handed the new connection to track.
			_rasConnectionWatcher.ConnectionDto = _connection;
		}
		catch (Exception ex)
		{
			// Any exception, from the phone-book write, PowerShell or the dial, is logged,
			// published as ConnectError with its message and then rethrown, so the caller gets
			// both the bus message and the exception.
			_logger.LogInformation("Ikev2 connection was not created: " + ex.Message);
			await _messageBus.PublishAsync(new CantConnectVpn(CantConnectReason.ConnectError, ex.Message)
			{
				ProtocolName = "NorroNix IKEv2 Connection",
				ServerName = connectionInfo.ServerName
			});
			throw;
		}
	}

	public async Task DisconnectAsync()
	{
		// With nothing cached, the live list is checked, so a tunnel dialed outside this instance
		// can still be hung up, whatever state it is in.
		if (_connection == null)
		{
			CheckForActiveConnection();
		}

		if (_connection == null)
		{
			return;
		}

		// The cache is cleared only after the hang-up completes; if HangUpAsync throws,
		// _connection stays set.
		await _rasHangUpService.HangUpAsync(_connection, forceCloseHandle: true, CancellationToken.None);
		_connection = null;
	}

	public string GetConnectedInterfaceName()
	{
		return "NorroNix IKEv2 Connection";
	}

	/// <summary>
	/// Returns an empty string when no Connected tunnel exists or the user phone book has no entry
	/// of that name; otherwise returns that entry's PhoneNumber.
	/// </summary>
	public string GetConnectedServerIp()
	{
		if (!CheckForActiveConnection())
		{
			return string.Empty;
		}

		var connectedServer = _phoneBookService.GetEntries(RasPhoneBookType.User)
			.FirstOrDefault(e => e.EntryName == "NorroNix IKEv2 Connection")
			?.PhoneNumber;

		return connectedServer ?? string.Empty;
	}

	public string GetHostAddress()
	{
		return string.Empty;
	}

	private void ConnectionWatcherConnected(object sender, RasConnectionEventArgs e)
	{
		// Events for other RAS entries are ignored.
		if (e.ConnectionInformation.EntryName != "NorroNix IKEv2 Connection")
		{
			return;
		}

		_logger.LogInformation("Ikev2 " + e.ConnectionInformation.EntryName + " connected.");
	}

	private bool CredentialsShouldBeSet(System.Net.NetworkCredential? credentials)
	{
		return credentials == null;
	}

	private bool HostShouldBeSet(string host)
	{
		return string.IsNullOrWhiteSpace(host);
	}

	private void RasConnectionWatcherDisconnected(object sender, RasConnectionEventArgs e)
	{
		if (e.ConnectionInformation.EntryName != "NorroNix IKEv2 Connection")
		{
			return;
		}

		// Clearing the cache lets the next ConnectAsync dial again instead of returning early.
		_connection = null;
		_logger.LogInformation("Ikev2 " + e.ConnectionInformation.EntryName + " disconnected.");
		_messageBus.PublishAsync(new VpnDisconnectedMessage(e.ConnectionInformation.EntryName));
	}

	/// <summary>
	/// Every state is published as VpnStateChanged; a Connected state first publishes
	/// VpnConnectedMessage, but only once some ConnectAsync call has passed validation.
	/// </summary>
	private void RasDialerStateChanged(object sender, StateChangedEventArgs e)
	{
		_logger.LogInformation($"Ikev2 state changed: {e.State}.");

		if (_connectionInfo != null && e.State == RasConnectionState.Connected)
		{
			_messageBus.PublishAsync(new VpnConnectedMessage("NorroNix IKEv2 Connection", _connectionInfo));
		}

		_messageBus.PublishAsync(new VpnStateChanged(e.State.ToString()));
	}

	private void SetIpSec()
	{
		// Sets the entry's IPsec transforms: AES256 cipher, SHA256 integrity, DH group 14 and no
		// PFS.
		var command =
			@"-NoProfile -ExecutionPolicy Bypass Set-VpnConnectionIPsecConfiguration -ConnectionName 'NorroNix IKEv2 Connection' -AuthenticationTransformConstants SHA256128 -CipherTransformConstants AES256 -EncryptionMethod AES256 -IntegrityCheckMethod SHA256 -PfsGroup None -DHGroup Group14 -PassThru -Force";

		_powerShellService.Execute(command);
	}

	private void SetIPv6Route()
	{
		// Routes 2000::/3, the global unicast IPv6 range, through the tunnel.
		var command =
			@"Add-VpnConnectionRoute -ConnectionName 'NorroNix IKEv2 Connection' -DestinationPrefix ""2000::/3""";

		_powerShellService.Execute(command);
	}

	private void SetRfc1918IpRangeRoute()
	{
		var command =
			"Add-VpnConnectionRoute -ConnectionName 'NorroNix IKEv2 Connection' -DestinationPrefix 10.0.0.0/8 –PassThru \n" +
			"Add-VpnConnectionRoute -ConnectionName 'NorroNix IKEv2 Connection' -DestinationPrefix 172.16.0.0/12 –PassThru \n" +
			"Add-VpnConnectionRoute -ConnectionName 'NorroNix IKEv2 Connection' -DestinationPrefix 192.168.0.0/16 –PassThru ";

		_powerShellService.Execute(command);
	}
}
