/*
 * Registers the module's services: a new SafeBrowseApi per resolution and one shared
 * SafeBrowseService, so the session id that service keeps survives between calls.
 */
using NorroNix.Domain.Services;
using NorroNix.SafeBrowse.Services;
using NorroNix.TrackerBlocker.Services.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.SafeBrowse;

public static class SafeBrowseModule
{
    public static IServiceCollection AddSafeBrowse(this IServiceCollection services)
    {
        services.AddTransient<ISafeBrowseApi, SafeBrowseApi>();
        services.AddSingleton<ISafeBrowseService, SafeBrowseService>();

        return services;
    }
}
