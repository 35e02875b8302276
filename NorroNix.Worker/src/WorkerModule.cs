using Microsoft.Extensions.DependencyInjection;
using NorroNix.Domain.WinTrust;
using NorroNix.Worker.Services;
using NorroNix.Worker.Services.Implementations;
using NorroNix.Worker.WireGuard;

namespace NorroNix.Worker;

public static class WorkerModule
{
    /// <summary>
    /// The worker's services and the pipe server that hands them the client's requests. The tunnel
    /// service keeps the configuration file it wrote, so it is a singleton.
    /// </summary>
    public static IServiceCollection AddWorker(this IServiceCollection services)
    {
        services.AddSingleton<Win32>();
        services.AddSingleton<IVerificationService, VerificationService>();
        services.AddSingleton<INetshService, NetshService>();
        services.AddSingleton<IWireGuardService, WireGuardService>();
        services.AddSingleton<IKillSwitchService, KillSwitchService>();
        return services.AddHostedService<PipeServer>();
    }
}
