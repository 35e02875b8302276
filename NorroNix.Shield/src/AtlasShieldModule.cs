/*
 * Registers the tracker-statistics client as transient and the storing service as a singleton, so
 * one service instance keeps its session id across calls.
 */
using NorroNix.Domain.Services;
using NorroNix.Shield.Services;
using NorroNix.Shield.Services.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Shield;

public static class AtlasShieldModule
{
    public static IServiceCollection AddShield(this IServiceCollection services)
    { 
        services.AddTransient<IAtlasShieldApi, AtlasShieldApi>();
        services.AddSingleton<IAtlasShieldService, AtlasShieldService>();

        return services;
    }
}
