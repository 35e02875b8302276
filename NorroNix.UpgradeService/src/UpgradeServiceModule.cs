/*
 * Registers the upgrade service's own types with the dependency injection container, so
 * UpdateService can be resolved with its web client, installer runner and file system.
 */
using NorroNix.Domain.Services;
using NorroNix.Domain.Services.Implementations;
using NorroNix.UpgradeService.Services;
using Microsoft.Extensions.DependencyInjection;
using System.IO.Abstractions;

namespace NorroNix.UpgradeService;

public static class UpgradeServiceModule
{
    /// <summary>
    /// Every registration here is transient, so each resolution creates new instances.
    /// </summary>
    public static IServiceCollection AddUpgradeServiceModule(this IServiceCollection services)
    {
        services.AddTransient<IWebClient, WebClientWrapper>();
        services.AddTransient<IInstallerRunner, InstallerRunner>();
        services.AddTransient<IUpdateService, UpdateService>();
        services.AddTransient<IFileSystem, FileSystem>();
        return services;
    }
}
