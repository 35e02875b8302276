/*
 * Tests the connect, disconnect, cancel, reconnect and status paths from start to finish through
 * the app's message bus. The OS-facing services are replaced with in-test classes that record what
 * they receive. Each test signs a fresh account in through Vpn.SignIn, which builds the app with
 * those replacements, saves the protocol and upgrades a JWT issued by BackendStandIn. Commands
 * then go through the bus, and the assertions read the recorded pipe requests, RAS calls, pings,
 * PowerShell commands, backend registrations and published messages. Worker serves the named pipe
 * on a background task for as long as the Vpn lives, and the using on each Vpn stops it.
 */
using System.IO.Pipes;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32.SafeHandles;
using Newtonsoft.Json;
using NorroNix.Backend;
using NorroNix.Connections.Electra.Services.Contracts;
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.Native.Contracts;
using NorroNix.Connections.IKEv2.Ras.Structures;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.IPC.Client;
using NorroNix.IPC.Dto;
using NorroNix.NetworkAdapter.Services;

namespace NorroNix.Tests;

public class ConnectionTests
{
    [Fact]
    public async Task Connect_over_WireGuard_registers_a_key_and_sends_the_tunnel_configuration()
    {
        // With the default Auto protocol and no IRasApi32 registered by SignIn, this connect is
        // expected to take the WireGuard path.
        using var c = await Vpn.SignIn();
        // Recording starts before Connect so that a message published during the connect is kept;
        // First is awaited only after the connect returns.
        var connected = c.App.Record<VpnConnectedMessage>();

        await c.Connect();

        // Registrations filters the backend's list by this sign-in's email, so Single means
        // exactly one key was registered for this account, whatever other tests have registered.
        var registration = Assert.Single(c.Registrations());
        // One request and no removal: the successful connect sends the configuration once and
        // tears nothing down.
        var set = Assert.Single(c.Worker.Requests);
        Assert.Equal(IpcRequestType.SetWireGuardConfiguration, set.Type);
        Assert.Equal("NorroNixElectra", set.ServiceName);
        // The tunnel routes only the address the backend assigned at registration.
        Assert.Equal(new[] { registration.Address }, set.Configuration.AllowedIps);
        Assert.Equal(new[] { "10.8.0.1" }, set.Configuration.Dns);
        Assert.Equal("51820", set.Configuration.Port);
        Assert.Equal(registration.ServerKey, set.Configuration.PublicKey);
        Assert.Equal(BackendStandIn.Address, set.Configuration.ServerIp);
        Assert.Equal(BackendStandIn.Address, registration.Profile);
        // TunnelDll fills the private key buffer with random bytes, so only its decoded length can
        // be checked: 32 bytes.
        Assert.Equal(32, Convert.FromBase64String(set.Configuration.PrivateKey).Length);
        Assert.Equal("NorroNixElectra", (await connected.First()).EntryName);
        // After the connect, the manager reports the server address that the backend returned for
        // the profile.
        Assert.Equal(BackendStandIn.Address, c.Manager.GetConnectedServerIp());
    }

    [Fact]
    public async Task Connect_over_IKEv2_writes_the_entry_and_dials_with_the_VPN_credentials()
    {
        // Choosing IKEv2 also registers this instance's Ras as IRasApi32, so every RAS call below
        // lands in it.
        using var c = await Vpn.SignIn(VpnProtocolTypeEnum.IKEv2);
        var connected = c.App.Record<VpnConnectedMessage>();

        await c.Connect();

        // The dial must use the same credentials that the user details service hands out for the
        // signed-in account.
        var credentials = await c.App.Get<IUserDetailsQueryService>().GetUserCredentialsAsync(default);
        Assert.Equal("NorroNix IKEv2 Connection", c.Ras.EntryName);
        Assert.Equal(BackendStandIn.Address, c.Ras.Entry.LocalPhoneNumber);
        Assert.Equal(RasVpnStrategy.Ikev2Only, c.Ras.Entry.VpnStrategy);
        // RasSetEntryProperties round-trips the entry through unmanaged memory, so Size must equal
        // the marshalled size of RasEntry for the stored entry to match what was sent.
        Assert.Equal(Marshal.SizeOf<RasEntry>(), c.Ras.Entry.Size);
        Assert.Equal(credentials.UserName, c.Ras.Dialed.UserName);
        Assert.Equal(credentials.Password, c.Ras.Dialed.Password);
        Assert.Equal("NorroNix IKEv2 Connection", c.Ras.Dialed.EntryName);
        // The IKEv2 connect issues two PowerShell commands, which are recorded here without being
        // run.
        Assert.Equal(2, c.PowerShell.Count);
        Assert.Equal("NorroNix IKEv2 Connection", (await connected.First()).EntryName);
    }

    [Fact]
    public async Task Disconnect_removes_the_tunnel_then_unregisters_the_key()
    {
        using var c = await Vpn.SignIn();
        await c.Connect();
        // Recording starts after the connect, so the only message captured is the one from the
        // disconnect.
        var disconnected = c.App.Record<VpnDisconnectedMessage>();

        await c.App.Bus().HandleAsync(new DisconnectVpn());

        // [^1] takes the last request sent to the worker; the removal must come after the earlier
        // configuration request.
        Assert.Equal(IpcRequestType.RemoveWireGuardConfiguration, c.Worker.Requests[^1].Type);
        Assert.Empty(c.Registrations());
        Assert.Equal("NorroNixElectra", (await disconnected.First()).EntryName);
        // With the tunnel removed, the manager no longer sees an active connection.
        Assert.False(c.Manager.CheckForActiveConnection());
    }

    [Fact]
    public async Task Disconnect_over_IKEv2_hangs_up_the_connection()
    {
        using var c = await Vpn.SignIn(VpnProtocolTypeEnum.IKEv2);
        await c.Connect();
        var disconnected = c.App.Record<VpnDisconnectedMessage>();

        await c.App.Bus().HandleAsync(new DisconnectVpn());

        // RasHangUp counts the call, zeroes Handle and signals the notification event, which the
        // disconnect waits on.
        Assert.Equal(1, c.Ras.HangUps);
        Assert.Equal("NorroNix IKEv2 Connection", (await disconnected.First()).EntryName);

        // A live entry that this instance has not cached and that is still being dialed is hung up too.
        (c.Ras.Handle, c.Ras.State) = (42, 0);
        await c.App.Bus().HandleAsync(new DisconnectVpn());
        // The second disconnect finds the handle through RasEnumConnections and hangs it up, so
        // the count rises from 1 to 2.
        Assert.Equal(2, c.Ras.HangUps);
    }

    [Fact]
    public async Task Cancel_while_the_tunnel_is_made_leaves_no_key_and_no_tunnel()
    {
        using var c = await Vpn.SignIn();
        // The answer cancels the connect token from inside the worker while it handles the
        // configuration request, so the cancellation arrives after the tunnel has been configured.
        c.Worker.Answer = r =>
        {
            c.Cancel.Cancel();
            // The worker still reports success, so any teardown comes from the cancellation and
            // not from a failed request.
            return new IpcResponse { IsSuccess = true };
        };
        var connected = c.App.Record<VpnConnectedMessage>();
        var disconnected = c.App.Record<VpnDisconnectedMessage>();

        await c.Connect();

        // Cancelling after the configuration was set must still send a removal as the final
        // request.
        Assert.Equal(IpcRequestType.RemoveWireGuardConfiguration, c.Worker.Requests[^1].Type);
        Assert.Empty(c.Registrations());
        // A cancelled connect publishes no connected message but exactly one disconnected message.
        Assert.Empty(connected.Messages);
        Assert.Single(disconnected.Messages);
        Assert.False(c.Manager.CheckForActiveConnection());
    }

    [Fact]
    public async Task Reconnect_connects_again_to_the_last_server()
    {
        using var c = await Vpn.SignIn();
        // Server 3 is stored as the last connected server, so a reconnect should target it.
        await c.App.Get<IPreviousConnectionsService>().UpdatePreviousServersAsync(new Server { Id = 3, Name = "New York", CityName = "New York", CountryName = "United States", CountryIsoCode = "US", Continent = "North America" });
        var connected = c.App.Record<VpnConnectedMessage>();
        // The home view answers ConnectCustomServer with a new ConnectVpn.
        var custom = c.App.Record<ConnectCustomServer>();

        // ReconnectVpnCommand is expected to publish ConnectCustomServer carrying the stored
        // server; the next line answers it with the same cancel token.
        await c.App.Bus().HandleAsync(new ReconnectVpnCommand());
        await c.App.Bus().HandleAsync(new ConnectVpn((await custom.First()).Server, c.Cancel.Token));

        // ServerId 3 shows that the reconnect connected to the stored server and not to a default
        // one.
        Assert.Equal(3, (await connected.First()).ConnectionInfo.ServerId);
    }

    [Fact]
    public async Task Status_answers_from_the_live_IKEv2_connection()
    {
        using var c = await Vpn.SignIn(VpnProtocolTypeEnum.IKEv2);
        await c.Connect();

        // Status comes from Ras: a nonzero Handle and the default Connected state make the
        // connection active.
        Assert.True(c.Manager.CheckForActiveConnection());
        Assert.Equal(BackendStandIn.Address, c.Manager.GetConnectedServerIp());
        Assert.Equal("NorroNix IKEv2 Connection", c.Manager.GetConnectedInterfaceName());

        // With the handle zeroed, RasEnumConnections reports no connection and RasGetConnectStatus
        // returns InvalidHandle.
        c.Ras.Handle = IntPtr.Zero;

        Assert.False(c.Manager.CheckForActiveConnection());
        // With no live connection, the server address is an empty string rather than null.
        Assert.Equal(string.Empty, c.Manager.GetConnectedServerIp());
    }

    [Fact]
    public async Task Local_network_reports_another_VPN_the_IPv4_range_and_network_changes()
    {
        // All three adapters are PPP and up, but only busy ones gain received bytes. The expected
        // answer names "Other VPN", so the app's own adapter and the idle one are both skipped.
        var adapters = new NetworkInterface[] { new Adapter("NorroNixElectra", true), new Adapter("Idle", false), new Adapter("Other VPN", true) };
        using var app = TestApp.Create(s => s.AddSingleton<INetworkInterface>(new Adapters(adapters)));
        var network = app.Get<ILocalNetworkService>();

        // The second item is the adapter's Description, which Adapter builds as the name plus "
        // adapter".
        Assert.Equal((true, "Other VPN adapter"), network.IsOtherVpnConnected());

        // Takes the machine's first IPv4 address through real DNS; First throws if the host has
        // none.
        var ip = Dns.GetHostEntry(Dns.GetHostName()).AddressList.First(a => a.AddressFamily == AddressFamily.InterNetwork).GetAddressBytes();
        Assert.Equal(ip[0] == 10 || ip[0] == 172 && ip[1] is >= 16 and <= 31 || ip[0] == 192 && ip[1] == 168, network.IsLocalIpv4AddressValid());

        // The internet state is read from wininet, the Windows host.
        await Assert.ThrowsAsync<DllNotFoundException>(network.StartNetworkChangeDetect);
    }

    [Fact]
    public async Task Failed_initial_ping_tears_the_tunnel_down_and_reports_it()
    {
        // With ping false, every IsPingSuccess call returns false while still recording the
        // address.
        using var c = await Vpn.SignIn(ping: false);
        var failed = c.App.Record<CantConnectVpn>();

        await c.Connect();

        Assert.Equal(CantConnectReason.InitialPingFailed, (await failed.First()).Reason);
        // AllowedIps[0] with its last two octets set to 0, tried 15 times.
        Assert.Equal(Enumerable.Repeat("10.8.0.0", 15), c.Pinged);
        // After the pings fail, the configuration is removed as the last request to the worker.
        Assert.Equal(IpcRequestType.RemoveWireGuardConfiguration, c.Worker.Requests[^1].Type);
        // The key registered before the ping is unregistered again.
        Assert.Empty(c.Registrations());
    }

    [Fact]
    public async Task Failed_tunnel_is_reported_with_the_worker_error()
    {
        using var c = await Vpn.SignIn();
        // The answer carries an Error and leaves IsSuccess unset, so the worker reply counts as a
        // failure.
        c.Worker.Answer = _ => new IpcResponse { Error = "Access denied." };
        var failed = c.App.Record<CantConnectVpn>();
        var error = c.App.Record<FailedToEnableWireGuard>();

        await c.Connect();

        Assert.Equal(CantConnectReason.FailedToCreateWireGuardTunnel, (await failed.First()).Reason);
        // The worker's error text reaches the FailedToEnableWireGuard message unchanged.
        Assert.Equal("Access denied.", (await error.First()).Error);
    }

    [Fact]
    public async Task Connect_without_tunnel_dll_ends_in_CantConnectVpn()
    {
        // IWireGuardApi is left unregistered here, and the connect must still end in a
        // CantConnectVpn message instead of throwing out of HandleAsync.
        using var c = await Vpn.SignIn(tunnelDll: false);
        var failed = c.App.Record<CantConnectVpn>();

        await c.Connect();

        Assert.Equal(CantConnectReason.ConnectError, (await failed.First()).Reason);
        // No key may be registered when the tunnel library is absent.
        Assert.Empty(c.Registrations());

        // tunnel.dll is there but fails to make the key pair: no all-zero key is registered.
        using var noKeys = await Vpn.SignIn(keys: false);
        // The recorder is replaced with one on the second app, so First below reads that app's
        // message.
        failed = noKeys.App.Record<CantConnectVpn>();
        await noKeys.Connect();
        Assert.Equal(CantConnectReason.ConnectError, (await failed.First()).Reason);
        Assert.Empty(noKeys.Registrations());
    }

    [Fact]
    public async Task Failed_IKEv2_dial_is_hung_up_and_reported_with_the_RAS_error()
    {
        using var c = await Vpn.SignIn(VpnProtocolTypeEnum.IKEv2);
        // With a nonzero DialError, the RasDial notifier reports that error and a state other than
        // Connected.
        c.Ras.DialError = 691;
        var failed = c.App.Record<CantConnectVpn>();

        await c.Connect();

        var message = await failed.First();
        Assert.Equal(CantConnectReason.ConnectError, message.Reason);
        // The message text comes from RasGetErrorString, which here writes "RAS error " followed
        // by the code.
        Assert.Equal("RAS error 691", message.Message);
        // The failed dial leaves a handle that is hung up exactly once.
        Assert.Equal(1, c.Ras.HangUps);
        // The RAS error also reaches the connect handler, which reports it with its code.
        Assert.Contains(failed.Messages, m => m is { Reason: CantConnectReason.Ras, ErrorCode: 691 });
    }

    /// <summary>
    /// A signed-in app with the OS-facing parts replaced: tunnel.dll, ICMP, rasapi32, PowerShell and
    /// the worker's end of the pipe.
    /// </summary>
    private sealed class Vpn : IDisposable
    {
        /// <summary>
        /// A Guid-based address unique to each sign-in, so Registrations can pick this account's
        /// keys out of the shared backend.
        /// </summary>
        private string _email;

        public ServiceProvider App { get; private set; }
        /// <summary>
        /// Its token goes into every ConnectVpn from Connect; tests cancel it to interrupt a
        /// connect.
        /// </summary>
        public CancellationTokenSource Cancel { get; } = new();
        /// <summary>
        /// Resolved from App on every read, so it always reflects the provider's current
        /// registration.
        /// </summary>
        public IVpnConnectionManager Manager => App.Get<IVpnConnectionManager>();
        /// <summary>
        /// Addresses passed to IEndpointChecker, in call order.
        /// </summary>
        public List<string> Pinged { get; } = new();
        public List<string> PowerShell { get; } = new();
        public Ras Ras { get; } = new();
        public Worker Worker { get; } = new();

        /// <summary>
        /// Registers the replacements, then saves the protocol, then signs in. The protocol is set
        /// before the JWT upgrade, and each flag removes or alters one replacement so a test can
        /// reach one failure path.
        /// </summary>
        public static async Task<Vpn> SignIn(VpnProtocolTypeEnum protocol = VpnProtocolTypeEnum.Auto, bool ping = true, bool tunnelDll = true, bool keys = true)
        {
            var vpn = new Vpn { _email = $"{Guid.NewGuid():N}@example.com" };
            var backend = BackendStandIn.Start();
            vpn.App = TestApp.Create(s =>
            {
                if (tunnelDll)
                {
                    // Transient: every resolve gets a new TunnelDll carrying the same keys flag.
                    s.AddTransient<IWireGuardApi>(_ => new TunnelDll(keys));
                }

                // Ping writes into vpn.Pinged, so the test reads the addresses from the Vpn.
                s.AddSingleton<IEndpointChecker>(new Ping(vpn.Pinged, ping));
                s.AddSingleton<IPowerShellService>(new PowerShell(vpn.PowerShell));
                // Ras is registered only for IKEv2; for other protocols the app keeps its own
                // IRasApi32 registration.
                if (protocol == VpnProtocolTypeEnum.IKEv2)
                {
                    s.AddSingleton<IRasApi32>(vpn.Ras);
                }
            });
            await vpn.App.Get<ISettingsService>().SetVpnProtocolType(protocol);
            // The JWT is issued for this instance's fresh email, which ties the backend
            // registrations to it.
            await vpn.App.Get<IAuthorizationService>().UpgradeJwtAsync(backend.IssueJwt(vpn._email));
            return vpn;
        }

        /// <summary>
        /// Awaits the whole ConnectVpn handling, so every recorded call has been made when it
        /// returns.
        /// </summary>
        public Task Connect() => App.Bus().HandleAsync(new ConnectVpn(Cancel.Token));

        /// <summary>
        /// Reads the backend's current registrations each time, so a call after a disconnect shows
        /// the removal.
        /// </summary>
        public List<Registration> Registrations() => BackendStandIn.Start().Registrations().Where(r => r.Email == _email).ToList();

        public void Dispose()
        {
            // The app is disposed before the worker, so the pipe keeps answering while the app
            // shuts down.
            App.Dispose();
            Worker.Dispose();
        }
    }

    /// <summary>
    /// Answers the pipe as the worker would, one JSON line each way, keeping every request.
    /// </summary>
    private sealed class Worker : IDisposable
    {
        /// <summary>
        /// Cancelling it ends Serve's wait for a client and its loop.
        /// </summary>
        private readonly CancellationTokenSource _stop = new();
        /// <summary>
        /// The instance currently waiting for a client, kept so that Dispose can close it.
        /// </summary>
        private NamedPipeServerStream _listening;

        /// <summary>
        /// Serve starts on the thread pool at construction; the returned task is not kept.
        /// </summary>
        public Worker() => Task.Run(Serve);

        /// <summary>
        /// Defaults to success; tests swap it to shape the reply or to act while a request is in
        /// flight.
        /// </summary>
        public Func<IpcRequest, IpcResponse> Answer { get; set; } = _ => new IpcResponse { IsSuccess = true };
        /// <summary>
        /// Filled from the Serve task in the order the requests arrive.
        /// </summary>
        public List<IpcRequest> Requests { get; } = new();

        /// <summary>
        /// The listening instance is closed too, so no later client connects to a worker that no longer answers.
        /// </summary>
        public void Dispose()
        {
            _stop.Cancel();
            _listening?.Dispose();
        }

        /// <summary>
        /// Serves one request per connection: wait for a client, open the next listener, read one
        /// JSON line, reply with one line, close. Cancellation of _stop ends the wait with an
        /// exception, which ends the task.
        /// </summary>
        private async Task Serve()
        {
            var pipe = _listening = Listen();
            while (!_stop.IsCancellationRequested)
            {
                await pipe.WaitForConnectionAsync(_stop.Token);
                // The next instance listens before this one closes, so a quick next request still finds the pipe.
                var next = _listening = Listen();
                // Disposing the pipe after the reply closes that client's connection; the next
                // client uses the instance opened just before.
                await using (pipe)
                {
                    using var reader = new StreamReader(pipe);
                    await using var writer = new StreamWriter(pipe) { AutoFlush = true };
                    // A client that closes without sending a line yields null, "null" deserialises
                    // to null, and nothing is recorded or answered.
                    var request = JsonConvert.DeserializeObject<IpcRequest>(await reader.ReadLineAsync() ?? "null");
                    if (request != null)
                    {
                        Requests.Add(request);
                        // AutoFlush sends the reply as soon as the line is written, while the
                        // client is still reading.
                        await writer.WriteLineAsync(JsonConvert.SerializeObject(Answer(request)));
                    }
                }

                // The instance opened earlier becomes the one awaited on the next pass.
                pipe = next;
            }
        }

        /// <summary>
        /// MaxAllowedServerInstances lets the current and the next instance share the pipe name,
        /// and Asynchronous lets the waits and reads run without blocking a thread.
        /// </summary>
        private static NamedPipeServerStream Listen() =>
            new(PipeClient.PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
    }

    /// <summary>
    /// rasapi32 with one phone book and at most one connection; its notification event is signalled as
    /// Windows would.
    /// </summary>
    private class Ras : IRasApi32
    {
        /// <summary>
        /// Event handle registered through RasConnectionNotification; Signal sets it to wake
        /// whoever waits on it.
        /// </summary>
        private IntPtr _event;

        public RasDialParams Dialed;
        public int DialError;
        public RasEntry Entry;
        public string EntryName;
        /// <summary>
        /// The current connection handle; zero means there is no connection.
        /// </summary>
        public IntPtr Handle;
        public int HangUps;
        public string PhoneBook;
        /// <summary>
        /// Returned by RasGetConnectStatus; tests change it to make a live handle look not yet
        /// connected.
        /// </summary>
        public RasConnectionState State = RasConnectionState.Connected;

        public int RasConnectionNotification(IntPtr rasConn, IntPtr eventHandle, RASCN flags)
        {
            // Only the handle is kept; the connection and flags are not checked.
            _event = eventHandle;
            return 0;
        }

        /// <summary>
        /// Records the parameters and hands back handle 42 at once, then reports the outcome from a
        /// background task. The notifier gets Connected and no error, or state 0 and DialError, and
        /// then the event is signalled.
        /// </summary>
        public int RasDial(ref RasDialExtensions extensions, string phoneBook, ref RasDialParams parameters, int notifierType, RasDialFunc2 notifier, ref IntPtr rasConn)
        {
            Dialed = parameters;
            rasConn = Handle = 42;
            Task.Run(() =>
            {
                notifier(0, 1, 42, 0, DialError == 0 ? RasConnectionState.Connected : 0, DialError, 0);
                Signal();
            });
            return 0;
        }

        public int RasEnumConnections(RasConn[] connections, ref int bufferSize, ref int count)
        {
            // Reports one connection exactly while Handle is nonzero.
            count = Handle == IntPtr.Zero ? 0 : 1;
            (connections[0].Handle, connections[0].EntryName, connections[0].PhoneBook, connections[0].DeviceType, connections[0].DeviceName) =
                (Handle, EntryName, PhoneBook, "vpn", "WAN Miniport (IKEv2)");
            return 0;
        }

        public int RasEnumEntries(string phoneBook, RasEntryName[] entries, ref int bufferSize, ref int count)
        {
            // Always reports one entry, named by the last RasSetEntryProperties call.
            count = 1;
            (entries[0].EntryName, entries[0].PhoneBookPath) = (EntryName, phoneBook);
            return 0;
        }

        public int RasGetConnectStatus(IntPtr rasConn, ref RasConnectionStatus status)
        {
            status.RasConnState = State;
            // Succeeds only for the current nonzero handle and returns InvalidHandle otherwise;
            // State is written either way.
            return rasConn == Handle && rasConn != IntPtr.Zero ? 0 : (int)RasStatusCode.InvalidHandle;
        }

        public int RasGetEntryProperties(string phoneBook, string entryName, ref RasEntry entry, ref int size)
        {
            // Returns the last stored entry, whatever phone book and name are asked for.
            entry = Entry;
            return 0;
        }

        public int RasGetErrorString(int errorCode, StringBuilder buffer, int size)
        {
            buffer.Append("RAS error " + errorCode);
            return 0;
        }

        public int RasHangUp(IntPtr rasConn)
        {
            // Zeroing Handle makes later enumerations and status queries find no connection.
            HangUps++;
            Handle = IntPtr.Zero;
            Signal();
            return 0;
        }

        public int RasSetEntryProperties(string phoneBook, string entryName, RasEntry entry, int size)
        {
            // Kept as Windows keeps it: through its native layout.
            var native = Marshal.AllocHGlobal(size);
            // false: the block is freshly allocated, so there is no earlier structure in it to
            // release.
            Marshal.StructureToPtr(entry, native, false);
            (PhoneBook, EntryName, Entry) = (phoneBook, entryName, Marshal.PtrToStructure<RasEntry>(native));
            // The copy has already been read back, so the unmanaged block can be freed here.
            Marshal.FreeHGlobal(native);
            return 0;
        }

        /// <summary>
        /// ownsHandle is false, so the temporary wrapper never closes the event that belongs to the
        /// caller.
        /// </summary>
        private void Signal() => new EventWaitHandle(false, EventResetMode.AutoReset) { SafeWaitHandle = new SafeWaitHandle(_event, false) }.Set();
    }

    private class TunnelDll(bool keys) : IWireGuardApi
    {
        /// <summary>
        /// Reports success without reading the configuration file.
        /// </summary>
        public bool Run(string configFile) => true;

        public bool WireGuardGenerateKeyPair(byte[] publicKey, byte[] privateKey)
        {
            // With keys false, the buffers are left as they are and the call returns false.
            if (keys)
            {
                RandomNumberGenerator.Fill(publicKey);
                RandomNumberGenerator.Fill(privateKey);
            }

            return keys;
        }
    }

    private class Ping(List<string> pinged, bool answers) : IEndpointChecker
    {
        /// <summary>
        /// Records the address and returns the fixed answer; timeOut is ignored.
        /// </summary>
        public Task<bool> IsPingSuccess(string ip, int timeOut = 5000)
        {
            pinged.Add(ip);
            return Task.FromResult(answers);
        }
    }

    private class PowerShell(List<string> commands) : IPowerShellService
    {
        /// <summary>
        /// Records the command without running anything.
        /// </summary>
        public void Execute(string command) => commands.Add(command);
    }

    private class Adapters(NetworkInterface[] adapters) : INetworkInterface
    {
        public NetworkInterface[] GetAllNetworkInterfaces() => adapters;

        /// <summary>
        /// The network is always reported as available.
        /// </summary>
        public bool GetIsNetworkAvailable() => true;
    }

    /// <summary>
    /// A PPP adapter that is up; a busy one receives more bytes at each look.
    /// </summary>
    private class Adapter(string name, bool busy) : NetworkInterface
    {
        /// <summary>
        /// Bytes received so far; grows by 100 on each statistics read while busy, for example 100
        /// on the first read and 200 on the second.
        /// </summary>
        private long _received;

        public override string Description => name + " adapter";
        public override string Name => name;
        public override NetworkInterfaceType NetworkInterfaceType => NetworkInterfaceType.Ppp;
        public override OperationalStatus OperationalStatus => OperationalStatus.Up;

        /// <summary>
        /// An idle adapter always reports 0, so comparing two reads tells a busy adapter from an
        /// idle one.
        /// </summary>
        public override IPv4InterfaceStatistics GetIPv4Statistics() => new Statistics(busy ? _received += 100 : 0);

        private class Statistics(long received) : IPv4InterfaceStatistics
        {
            /// <summary>
            /// Only BytesReceived varies; every other counter is 0.
            /// </summary>
            public override long BytesReceived => received;
            public override long BytesSent => 0;
            public override long IncomingPacketsDiscarded => 0;
            public override long IncomingPacketsWithErrors => 0;
            public override long IncomingUnknownProtocolPackets => 0;
            public override long NonUnicastPacketsReceived => 0;
            public override long NonUnicastPacketsSent => 0;
            public override long OutgoingPacketsDiscarded => 0;
            public override long OutgoingPacketsWithErrors => 0;
            public override long OutputQueueLength => 0;
            public override long UnicastPacketsReceived => 0;
            public override long UnicastPacketsSent => 0;
        }
    }
}
