/*
 * Registers this project's server-list, best-server and user-details APIs and query services with
 * dependency injection, along with the memory cache that UserDetailsQueryService receives as
 * IMemoryCache.
 */
using NorroNix.Connections.Data.Services;
using NorroNix.Connections.Data.Services.Contracts;
using NorroNix.Domain.Services;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Connections.Data;

public static class DataModule
{
    public static IServiceCollection AddAtlasDataServices(this IServiceCollection services)
    {
        services.AddMemoryCache();
        // Transient registrations give each resolution a new instance, so state meant to outlive
        // one instance is kept in static fields.
        services
            .AddTransient<IBestServerApi, BestServerApi>()
            .AddTransient<IServerListApi, ServerListApi>()
            .AddTransient<IUserDetailsApi, UserDetailsApi>()
            .AddTransient<IServerQueryService, ServerQueryService>()
            .AddTransient<IUserDetailsQueryService, UserDetailsQueryService>();

        return services;
    }
}
