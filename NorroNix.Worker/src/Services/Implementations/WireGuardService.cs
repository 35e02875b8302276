/*
 * Validates an IPC tunnel request, turns it into WireGuard configuration text, and writes that
 * text to Config/NorroNixElectra.conf under the application directory. It then registers a
 * demand-start Windows service whose command line runs the first signature-verified process of the
 * configured name, with the configuration path attached. Add first removes any existing service of
 * the same name, then creates, configures and starts the new one, and can mark it for deletion
 * straight away. Remove stops and deletes the service and waits up to 180 seconds for it to stop.
 * It then kills the captured service process if a process with that id still exists, and deletes
 * the file. _configurationFile links the two: CreateConfigurationFile sets it and
 * DeleteConfigurationFile reads it.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using NorroNix.IPC.Dto;
using NorroNix.Domain.WinTrust;
using NorroNix.Worker.Extensions;
using NorroNix.Worker.WireGuard;
using Microsoft.Extensions.Logging;
#pragma warning disable CA1416;

namespace NorroNix.Worker.Services.Implementations;

internal class WireGuardService : IWireGuardService
{
    /// <summary>
    /// Process name that GetCurrentProcess searches for.
    /// </summary>
    private const string NorroNix = "NorroNix";
    private const string Description = "NorroNix Electra connection";
    private const string EntryName = "NorroNixElectra";
    /// <summary>
    /// Used as both the service name and the display name, and it is the key Add and Remove use to
    /// find the service.
    /// </summary>
    private const string ShortName = "NorroNix Electra";
    private readonly string _baseDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
    private readonly ILogger<WireGuardService> _logger;
    private readonly IVerificationService _verificationService;
    /// <summary>
    /// Null until CreateConfigurationFile runs, so DeleteConfigurationFile does nothing before
    /// then. Every write uses the same path.
    /// </summary>
    private string? _configurationFile;

    public WireGuardService(ILogger<WireGuardService> logger, IVerificationService verificationService, Win32 win32)
    {
        _logger = logger;
        _verificationService = verificationService;
        Win32 = win32;
    }

    // Named after its type, so Win32.X reaches both the calls and the nested types.
    private Win32 Win32 { get; }

    /// <summary>
    /// Returns false without touching any service when validation fails or no verified process is
    /// found. Failures from the service control manager throw Win32Exception instead. When
    /// ephemeral is true, the started service is marked for deletion, so it disappears once it
    /// stops.
    /// </summary>
    public bool Add(IpcRequestWireGuardConfiguration config, bool ephemeral, string serviceName)
    {
        var configurationString = BuildConfigurationString(config);
        if (string.IsNullOrEmpty(configurationString))
        {
            _logger.Log(LogLevel.Information, "Failed to create wire guard configuration.");
            return false;
        }

        var scmHandle = Win32.OpenSCManager(null, null, Win32.ScmAccessRights.AllAccess);
        if (scmHandle == IntPtr.Zero)
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        try
        {
            // The old service is removed before a new one is created with the same name. Remove
            // also deletes the file at _configurationFile, which is the same path about to be
            // written, so the file must be created after this step.
            var service = Win32.OpenService(scmHandle, ShortName, Win32.ServiceAccessRights.AllAccess);
            if (service != IntPtr.Zero)
            {
                // The handle is closed first because Remove opens its own manager and service
                // handles.
                Win32.CloseServiceHandle(service);
                Remove();
            }

            var configFile = CreateConfigurationFile(configurationString);
            var binaryPathName = CreatePathAndArgs(configFile, serviceName);
            // If no verified process is found, the path is empty. The file that was just written
            // is then deleted, so no configuration is left behind.
            if (string.IsNullOrEmpty(binaryPathName))
            {
                DeleteConfigurationFile();
                return false;
            }

            // The dependency string is a null-separated list, here Nsi and TcpIp, and the service
            // control manager starts those first. Service arguments go into binaryPathName.
            service = Win32.CreateService(scmHandle, ShortName, ShortName, Win32.ServiceAccessRights.AllAccess,
                Win32.ServiceType.Win32OwnProcess, Win32.ServiceStartType.Demand, Win32.ServiceError.Normal,
                binaryPathName, null, IntPtr.Zero, "Nsi\0TcpIp", null, null);
            if (service == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            try
            {
                // The Unrestricted SID type gives the service its own service SID in its process
                // token.
                var sid = Win32.ServiceSidType.Unrestricted;
                if (!Win32.ChangeServiceConfig2(service, Win32.ServiceConfigType.SidInfo, ref sid))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                var description = new Win32.ServiceDescription { lpDescription = Description };
                if (!Win32.ChangeServiceConfig2(service, Win32.ServiceConfigType.Description, ref description))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Zero arguments are passed because everything the service needs is already on its
                // command line.
                if (!Win32.StartService(service, 0, null!))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                if (ephemeral && !Win32.DeleteService(service))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                Win32.CloseServiceHandle(service);
            }
        }
        finally
        {
            Win32.CloseServiceHandle(scmHandle);
        }

        _logger.Log(LogLevel.Information, "Activated wire guard.");
        return true;
    }

    public void Remove()
    {
        var scmHandle = Win32.OpenSCManager(null, null, Win32.ScmAccessRights.AllAccess);
        if (scmHandle == IntPtr.Zero)
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        try
        {
            // When no service has that name, there is nothing to stop. The method then returns
            // without deleting the configuration file or logging.
            var service = Win32.OpenService(scmHandle, ShortName, Win32.ServiceAccessRights.AllAccess);
            if (service == IntPtr.Zero)
            {
                Win32.CloseServiceHandle(service);
                return;
            }

            try
            {
                // The process id is read before the stop request, while the service still reports
                // its process.
                var pid = GetActiveServiceProcessId(ShortName);
                var status = new Win32.ServiceStatus();
                // The result is ignored, so deletion is attempted even if the stop request fails,
                // for example when the service is already stopped.
                Win32.ControlService(service, Win32.ServiceControl.Stop, status);
                // 1072 is the Win32 code for a service already marked for deletion, such as one
                // added with ephemeral set to true. That case is tolerated rather than thrown.
                if (!Win32.DeleteService(service) && Marshal.GetLastWin32Error() != 1072)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                var attempts = 0;
#pragma warning disable S2583; // Conditionally executed code should be reachable, stop logic inside loop
                // Polls once per second, for at most 180 polls, which is about three minutes. The
                // loop ends early when the status query fails or the state reaches Stopped.
                while (attempts < 180 && Win32.QueryServiceStatus(service, status) &&
                       status.dwCurrentState != Win32.ServiceState.Stopped)
                {
                    Thread.Sleep(1000);
                    attempts++;
                }

                // Any process still running under the captured id is killed after the wait; 0 means
                // the service had no process.
                if (pid != 0 && Process.GetProcesses().FirstOrDefault(p => p.Id == pid) is { } process)
                {
                    process.Kill();
                }
#pragma warning restore S2583; // Conditionally executed code should be reachable, stop logic inside loop
            }
            finally
            {
                Win32.CloseServiceHandle(service);
            }
        }
        finally
        {
            Win32.CloseServiceHandle(scmHandle);
        }

        DeleteConfigurationFile();
        _logger.Log(LogLevel.Information, "Deactivated wire guard.");
    }

    private static string FormatInterfaceAddresses(string[] ips)
    {
        var stringBuilder = new StringBuilder();
        var items = new List<string>();
        foreach (var ip in ips)
        {
            var addressInfo = IPAddress.Parse(ip);
            switch (addressInfo.AddressFamily)
            {
                case System.Net.Sockets.AddressFamily.InterNetwork:
                    items.Add($"{addressInfo}/32");
                    break;
                case System.Net.Sockets.AddressFamily.InterNetworkV6:
                    items.Add($"{addressInfo}/128");
                    break;
            }
        }

        return stringBuilder.AppendJoin(",", items.ToArray()).ToString();
    }

    /// <summary>
    /// Returns 0 when no installed service has the name. Otherwise it reads ProcessId from the WMI
    /// Win32_Service object.
    /// </summary>
    protected virtual int GetActiveServiceProcessId(string serviceName)
    {
        var services = ServiceController.GetServices();
        if (services.All(sr => sr.ServiceName != serviceName))
        {
            return 0;
        }

        // Backslashes and single quotes are escaped so the name stays inside the quoted WMI object
        // path.
        var escapedName = serviceName.Replace("\\", "\\\\").Replace("'", "\\'");
        var wmiService = new ManagementObject("Win32_Service.Name='" + escapedName + "'");
        wmiService.Get();
        return Convert.ToInt32(wmiService["ProcessId"]);
    }

    /// <summary>
    /// AllowedIps, Dns and ServerIp are merged into one list. Every entry must pass
    /// IsIpAddressValid, and empty lists add no entries.
    /// </summary>
    private static bool ValidateConfigurationAddresses(IpcRequestWireGuardConfiguration config)
    {
        var ipAddresses = config.AllowedIps.Concat(config.Dns).ToList();
        ipAddresses.Add(config.ServerIp);
        return ipAddresses.All(address => address.IsIpAddressValid());
    }

    /// <summary>
    /// The port is turned into invariant text and parsed as ushort with NumberStyles.None, so it
    /// passes only as 0 to 65535 with no sign or spaces. For example, 51820 passes, while -1 and
    /// 70000 fail.
    /// </summary>
    private static bool ValidateConfigurationKeysAndPort(IpcRequestWireGuardConfiguration config)
    {
        return IsKeyValid(config.PrivateKey) && IsKeyValid(config.PublicKey) &&
               ushort.TryParse(Convert.ToString(config.Port, CultureInfo.InvariantCulture), NumberStyles.None,
                   CultureInfo.InvariantCulture, out _);
    }

    /// <summary>
    /// A key must be base64 that decodes to exactly 32 bytes. Longer data overflows the 32-byte
    /// buffer and fails, and shorter data leaves written below 32. Whitespace is rejected up front
    /// because TryFromBase64String would skip it.
    /// </summary>
    private static bool IsKeyValid(string? key)
    {
        if (string.IsNullOrEmpty(key) || key.Any(char.IsWhiteSpace))
        {
            return false;
        }

        Span<byte> buffer = stackalloc byte[32];
        return Convert.TryFromBase64String(key, buffer, out var written) && written == 32;
    }

    /// <summary>
    /// Returns null when validation fails. Add treats that as failure through its IsNullOrEmpty
    /// check.
    /// </summary>
    private string BuildConfigurationString(IpcRequestWireGuardConfiguration config)
    {
        if (!ValidateConfigurationAddresses(config))
        {
            _logger.Log(LogLevel.Information,
                $"Config file ip addresses were incorrect AllowedIps: {string.Join(',', config.AllowedIps)}, ServerIp: {config.ServerIp}, Dns: {string.Join(',', config.Dns)}");
            return null!;
        }

        if (!ValidateConfigurationKeysAndPort(config))
        {
            _logger.Log(LogLevel.Information, "Config file keys or port were incorrect.");
            return null!;
        }

        var configurationString = new StringBuilder();
        configurationString.AppendLine("[Interface]");
        configurationString.AppendLine($"PrivateKey = {config.PrivateKey}");
        // The interface addresses come from AllowedIps, each written as a single host.
        configurationString.AppendLine($"Address = {FormatInterfaceAddresses(config.AllowedIps)}");
        configurationString.AppendLine($"DNS = {string.Join(',', config.Dns)}");
        configurationString.AppendLine();
        configurationString.AppendLine("[Peer]");
        configurationString.AppendLine($"PublicKey = {config.PublicKey}");
        configurationString.AppendLine($"Endpoint = {config.ServerIp}:{config.Port}");
        configurationString.AppendLine(config.IsLocalNetworkAccessible
            ? "AllowedIPs =  0.0.0.0/1, 128.0.0.0/1"
            : "AllowedIPs = 0.0.0.0/0, ::/0");
        _logger.Log(LogLevel.Information, "Config file created.");

        return configurationString.ToString();
    }

    /// <summary>
    /// Creates the directory if it is missing and overwrites the same file on every call.
    /// </summary>
    private string CreateConfigurationFile(string configuration)
    {
        Directory.CreateDirectory(_baseDirectory);
        _configurationFile = Path.Combine(_baseDirectory, EntryName + ".conf");
        File.WriteAllBytes(_configurationFile, Encoding.UTF8.GetBytes(configuration));
        return _configurationFile;
    }

    /// <summary>
    /// Builds the service command line as the quoted executable path, then serviceName, then the
    /// quoted configuration path, then the id of the verified process. It returns an empty string
    /// when no verified process exists.
    /// </summary>
    private string CreatePathAndArgs(string configFile, string serviceName)
    {
        var currentProcess = GetCurrentProcess();
        if (currentProcess == null)
        {
            return string.Empty;
        }

        return
            $"\"{currentProcess.MainModule?.FileName}\" {serviceName} \"{configFile}\" {currentProcess.Id}";
    }

    /// <summary>
    /// Deletes only the path this instance last wrote.
    /// </summary>
    private void DeleteConfigurationFile()
    {
        if (!string.IsNullOrEmpty(_configurationFile))
        {
            File.Delete(_configurationFile);
        }
    }

    /// <summary>
    /// Returns the first process with the configured name whose executable passes signature
    /// verification, or null when none does.
    /// </summary>
    private Process? GetCurrentProcess()
    {
        Process[] processes = Process.GetProcessesByName(NorroNix);
        foreach (var process in processes)
        {
            if (_verificationService.VerifyFileSignature(process.MainModule?.FileName))
            {
                return process;
            }
        }

        return null;
    }
}
