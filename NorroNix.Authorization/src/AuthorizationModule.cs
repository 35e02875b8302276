/*
 * Registers the module's login and token services and their HTTP clients in the dependency
 * container, all as transient, so every resolution builds new instances.
 */
using NorroNix.Authorization.Services;
using NorroNix.Authorization.Services.Contracts;
using NorroNix.Domain.Services;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Authorization;

public static class AuthorizationModule
{
    public static IServiceCollection AddAuthorization(this IServiceCollection services)
    {
        services.AddTransient<IAuthorizationService, AuthorizationService>();
        services.AddTransient<IAuthorizationApiClient, AuthorizationApiClient>();

        services.AddTransient<ILogInApiClient, LogInApiClient>();
        services.AddTransient<ILogInService, LogInService>();

        return services;
    }
}
