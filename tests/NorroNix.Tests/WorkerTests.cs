/*
 * Runs the worker's real host in-process, exactly as registered by AddWorker, and drives it over
 * the named pipe with PipeClient or through the client-side services of TestApp. Each test can
 * swap single services before the host is built: the Win32 service-manager calls, the signature
 * check, WireGuardService's process lookup and netsh. The fakes keep their own state in lists and
 * properties, and the tests assert on that state after each request. FakeScm ties service lifetime
 * to a real child process, so the worker's checks for a running service see a real process id.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.Domain.WinTrust;
using NorroNix.IPC.Client;
using NorroNix.IPC.Dto;
using NorroNix.Worker;
using NorroNix.Worker.Services;
using NorroNix.Worker.Services.Implementations;
using NorroNix.Worker.WireGuard;
using IKillSwitchService = NorroNix.Domain.Services.IKillSwitchService;

namespace NorroNix.Tests;

/// <summary>
/// The worker as Program starts it, serving the pipe in-process; the service manager, netsh and the
/// WMI process lookup are replaced where a test says so.
/// </summary>
public class WorkerTests
{
    [Fact]
    public async Task Worker_answers_a_request_it_cannot_carry_out_here_with_an_error()
    {
        // No services are replaced, so the real service manager and netsh are called and fail; the
        // errors naming advapi32 and netsh show that each failure travels back in the response.
        using var worker = await StartWorker(_ => { });
        var pipe = new PipeClient();

        var tunnel = await pipe.SendRequestAsync(new IpcRequest(IpcRequestType.SetWireGuardConfiguration)
            { Configuration = Configuration(), ServiceName = "NorroNixElectra" });
        var killSwitch = await pipe.SendRequestAsync(new IpcRequest(IpcRequestType.DeactivateKillSwitch));

        Assert.False(tunnel.IsSuccess);
        Assert.Contains("advapi32", tunnel.Error);
        Assert.Contains("netsh", killSwitch.Error);
    }

    [Fact]
    public async Task Tunnel_service_is_installed_for_the_configuration_and_removed_with_its_file()
    {
        var client = FakeNorroNix();
        // The fake service runs the same sleep copy as the fake client, so it can pass both the
        // signature check and the worker's search for the client process.
        var scm = new FakeScm(client.MainModule!.FileName);
        using var worker = await StartWorker(services => services.AddSingleton<Win32>(scm)
            .AddSingleton<IVerificationService>(new FakeSignature(client.MainModule.FileName))
            .AddSingleton<IWireGuardService, WireGuardServiceWithoutWmi>());
        var pipe = new PipeClient();
        var configuration = Configuration();
        var file = Path.Combine(AppContext.BaseDirectory, "Config", "NorroNixElectra.conf");

        var added = await pipe.SendRequestAsync(new IpcRequest(IpcRequestType.SetWireGuardConfiguration)
            { Configuration = configuration, ServiceName = "NorroNixElectra" });

        Assert.True(added.IsSuccess, added.Error);
        Assert.Contains($"PrivateKey = {configuration.PrivateKey}", File.ReadAllText(file));
        Assert.Contains("Endpoint = 203.0.113.5:51820", File.ReadAllText(file));
        // The create entry carries the binary path with the client executable, the service name,
        // the config path and the client's process id. Start and delete then follow within the one
        // add request, in that order.
        Assert.Equal(new[] { $"create \"{client.MainModule.FileName}\" NorroNixElectra \"{file}\" {client.Id}", "start", "delete" }, scm.Calls);

        var removed = await pipe.SendRequestAsync(new IpcRequest(IpcRequestType.RemoveWireGuardConfiguration));

        Assert.True(removed.IsSuccess, removed.Error);
        // Skip(3) drops the three calls made during the add, leaving only those of the removal.
        Assert.Equal(new[] { "stop", "delete" }, scm.Calls.Skip(3));
        Assert.False(File.Exists(file));
        client.Kill();
    }

    [Fact]
    public async Task Kill_switch_follows_the_setting_and_the_reconnects_of_the_live_connection()
    {
        var netsh = new FakeNetsh();
        using var worker = await StartWorker(services => services.AddSingleton<INetshService>(netsh));
        using var app = TestApp.Create(services => services.AddSingleton<IVpnConnectionManager>(new LiveConnection()));
        var settings = app.Get<ISettingsService>();
        var killSwitch = app.Get<IKillSwitchService>();
        await settings.SetLocalNetworkAccessEnabled(true);

        await settings.SetIsKillSwitchEnabled(true);

        // The kill switch setting overrides local network access.
        Assert.Equal(new[] { "remoteip=203.0.113.5", "localip=127.0.0.1,::1", "remoteip=10.8.0.0" }, netsh.Rules);
        Assert.Equal("blockinbound,blockoutbound", netsh.Policy);
        Assert.True(await killSwitch.IsKillSwitchActive());

        await killSwitch.AddServerIp("198.51.100.7");
        Assert.Contains("remoteip=198.51.100.7", netsh.Rules);
        // The change replaces all three rules rather than adding to them; the first element now
        // holds the new server address.
        await killSwitch.ChangeServerIpAsync("198.51.100.7", "lo", "10.9.0.0");
        Assert.Equal(new[] { "remoteip=198.51.100.7", "localip=127.0.0.1,::1", "remoteip=10.9.0.0" }, netsh.Rules);

        await settings.SetIsKillSwitchEnabled(false);

        // An empty list shows that the delete-rule command went through ExecuteCommandWithOutput,
        // because only that clears Rules.
        Assert.Empty(netsh.Rules);
        Assert.Equal("blockinbound,allowoutbound", netsh.Policy);
        Assert.False(await killSwitch.IsKillSwitchActive());
    }

    [Fact]
    public async Task Kill_switch_refused_by_the_worker_reaches_the_client_as_failed_messages()
    {
        using var worker = await StartWorker(services => services.AddSingleton<INetshService>(new FakeNetsh { Refuse = true }));
        using var app = TestApp.Create();
        // Recorders are attached before any call, so no failure message published during the three
        // calls is lost.
        var enable = app.Record<FailedEnableKillSwitch>();
        var change = app.Record<FailedChangeKillSwitchAddress>();
        var disable = app.Record<FailedDisableKillSwitch>();
        var killSwitch = app.Get<IKillSwitchService>();

        await killSwitch.EnableKillSwitchAsync("203.0.113.5", "lo", "10.8.0.0");
        await killSwitch.ChangeServerIpAsync("198.51.100.7", "lo", "10.8.0.0");
        await killSwitch.DisableKillSwitchAsync();

        // Each failure message keeps the address it was issued for, and its error carries the
        // elevation text thrown by FakeNetsh.
        Assert.Equal("203.0.113.5", (await enable.First()).ServerIp);
        Assert.Contains("elevation", enable.Messages[0].Error);
        Assert.True(enable.Messages[0].ShowInfoWarning);
        Assert.Equal("198.51.100.7", (await change.First()).ServerIp);
        Assert.Contains("elevation", (await disable.First()).Error);
    }

    [Fact]
    public async Task Kill_switch_lets_the_local_network_through_when_allowed_and_skips_a_missing_interface()
    {
        var netsh = new FakeNetsh();
        using var worker = await StartWorker(services => services.AddSingleton<INetshService>(netsh));

        // The worker's own kill switch is resolved straight from its container, which skips the
        // pipe and the client.
        worker.Services.GetRequiredService<NorroNix.Worker.Services.IKillSwitchService>().Activate(new IpcRequestIpAddress
            { ServerIp = "203.0.113.5", NetworkInterfaceName = "NorroNixElectra", IsLocalNetworkAccessible = true });

        // The only rules are the server address and localsubnet; no loopback or host-address rule
        // is added for the interface, which does not exist here.
        Assert.Equal(new[] { "remoteip=203.0.113.5", "remoteip=localsubnet" }, netsh.Rules);
    }

    private static async Task<IHost> StartWorker(Action<IServiceCollection> replace)
    {
        var builder = Host.CreateApplicationBuilder();
        builder.Logging.ClearProviders();
        // The replacements are registered after AddWorker, so a single resolve of the same service
        // type returns the last registration, which is the fake.
        replace(builder.Services.AddWorker());
        var host = builder.Build();
        await host.StartAsync();
        return host;
    }

    /// <summary>
    /// Each call creates new random 32-byte keys, so the key checked in the written file can only
    /// have come from this request.
    /// </summary>
    private static IpcRequestWireGuardConfiguration Configuration() => new()
    {
        AllowedIps = new[] { "10.8.1.2" },
        Dns = new[] { "10.8.0.1" },
        Port = "51820",
        PrivateKey = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)),
        PublicKey = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)),
        ServerIp = "203.0.113.5"
    };

    /// <summary>
    /// A process named like the client, which the worker looks for; a copy of sleep.
    /// </summary>
    private static Process FakeNorroNix()
    {
        // The copy is named NorroNix so that a lookup by process name finds it. It is placed in a
        // new data folder so that repeated runs do not collide at File.Copy.
        var exe = Path.Combine(TestApp.NewDataFolder(), "NorroNix");
        File.Copy("/bin/sleep", exe);
        var process = Process.Start(exe, "60");
        // The wait gives the process time to start before the worker is asked to find it. The
        // process sleeps 60 seconds and must be killed by the caller.
        Thread.Sleep(200);
        return process;
    }

    private class FakeSignature(string signedFile) : IVerificationService
    {
        /// <summary>
        /// Only the exact path given to the constructor passes the check; any other file fails it.
        /// </summary>
        public bool VerifyFileSignature(string path) => path == signedFile;
    }

    /// <summary>
    /// The service manager: the tunnel service is a process of the given executable while it runs.
    /// </summary>
    private class FakeScm(string serviceExe) : Win32
    {
        /// <summary>
        /// Each entry records one call as it happens: "create" followed by the binary path, then
        /// "start", "stop" or "delete".
        /// </summary>
        public List<string> Calls { get; } = new();

        public Process Service { get; private set; }

        /// <summary>
        /// The handles 1 and 2 serve only as non-zero values; no call in this class reads them
        /// back.
        /// </summary>
        public override IntPtr OpenSCManager(string machineName, string databaseName, ScmAccessRights dwDesiredAccess) => 1;

        /// <summary>
        /// The service counts as present only while its process is still running, so once stopped
        /// or never started it reports a zero handle.
        /// </summary>
        public override IntPtr OpenService(IntPtr hSCManager, string lpServiceName, ServiceAccessRights dwDesiredAccess) =>
            Service is { HasExited: false } ? 2 : IntPtr.Zero;

        public override IntPtr CreateService(IntPtr hSCManager, string lpServiceName, string lpDisplayName,
            ServiceAccessRights dwDesiredAccess, ServiceType dwServiceType, ServiceStartType dwStartType,
            ServiceError dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId,
            string lpDependencies, string lp, string lpPassword)
        {
            Calls.Add("create " + lpBinaryPathName);
            return 2;
        }

        public override bool ChangeServiceConfig2(IntPtr hService, ServiceConfigType dwInfoLevel, ref ServiceSidType lpInfo) => true;

        public override bool ChangeServiceConfig2(IntPtr hService, ServiceConfigType dwInfoLevel, ref ServiceDescription lpInfo) => true;

        /// <summary>
        /// Each start launches a new process that sleeps 60 seconds; it stands in for the running
        /// tunnel service until ControlService kills it.
        /// </summary>
        public override bool StartService(IntPtr hService, int dwNumServiceArgs, string[] lpServiceArgVectors)
        {
            Calls.Add("start");
            Service = Process.Start(serviceExe, "60");
            return true;
        }

        /// <summary>
        /// Waiting for exit means that a following OpenService already sees the service as gone.
        /// </summary>
        public override bool ControlService(IntPtr hService, ServiceControl dwControl, ServiceStatus lpServiceStatus)
        {
            Calls.Add("stop");
            Service.Kill();
            Service.WaitForExit();
            return true;
        }

        /// <summary>
        /// The status is always Stopped, so any wait for the stop to finish ends at once.
        /// </summary>
        public override bool QueryServiceStatus(IntPtr hService, ServiceStatus lpServiceStatus)
        {
            lpServiceStatus.dwCurrentState = ServiceState.Stopped;
            return true;
        }

        public override bool DeleteService(IntPtr hService)
        {
            Calls.Add("delete");
            return true;
        }

        public override bool CloseServiceHandle(IntPtr hSCObject) => true;
    }

    /// <summary>
    /// Reads the tunnel service's process id from the fake service manager instead of WMI.
    /// </summary>
    private class WireGuardServiceWithoutWmi(ILogger<WireGuardService> logger, IVerificationService verificationService, Win32 win32)
        : WireGuardService(logger, verificationService, win32)
    {
        /// <summary>
        /// The cast assumes FakeScm is the registered Win32 instance. The returned id is that of
        /// the process started by the last StartService.
        /// </summary>
        protected override int GetActiveServiceProcessId(string serviceName) => ((FakeScm)win32).Service.Id;
    }

    /// <summary>
    /// netsh over an in-memory firewall: the allow rules of the kill switch and the policy.
    /// </summary>
    private class FakeNetsh : INetshService
    {
        private const string Add = "advfirewall firewall add rule name=\"NorroNix Kill Switch\" dir=out action=allow ";

        public bool Refuse { get; init; }

        public List<string> Rules { get; } = new();

        public string Policy { get; private set; }

        public void ExecuteCommand(string cmd)
        {
            if (Refuse)
            {
                // The exception is thrown before any rule or policy changes, so a refusing
                // instance keeps no state.
                throw new InvalidOperationException("The requested operation requires elevation (Run as administrator).");
            }

            if (cmd.StartsWith(Add))
            {
                Rules.Add(cmd[Add.Length..]);
            }
            else
            {
                // Every command that does not add a rule is taken as a policy change and stored by
                // its last space-separated token, for example "blockinbound,blockoutbound".
                Policy = cmd.Split(' ').Last();
            }
        }

        public string ExecuteCommandWithOutput(string cmd)
        {
            if (cmd.Contains(" delete rule "))
            {
                // Any delete removes every rule at once, whatever the command names.
                Rules.Clear();
            }

            // The reply depends only on whether rules remain: the rule name while at least one
            // exists, otherwise the no-match text.
            return Rules.Count > 0 ? "Rule Name: NorroNix Kill Switch" : "No rules match the specified criteria.";
        }
    }

    private class LiveConnection : IVpnConnectionManager
    {
        public bool CheckForActiveConnection() => true;

        public Task ConnectAsync(ConnectionInfo connectionInfo, CancellationToken token) => Task.CompletedTask;

        public Task DisconnectAsync() => Task.CompletedTask;

        /// <summary>
        /// The connection is always reported as active, so the settings changes in the tests take
        /// effect against these fixed values.
        /// </summary>
        public string GetConnectedInterfaceName() => "lo";

        public string GetConnectedServerIp() => "203.0.113.5";

        public string GetHostAddress() => "10.8.0.0";
    }
}
