/*
 * Registers the Electra connection stack for dependency injection, after calling AddPipeClient.
 * The connection manager and WireGuardService are singletons, so one instance holds the connection
 * state for the whole container. The HTTP API, key pair service, native wrapper and endpoint
 * checker are transient and are created anew on each resolution.
 */
using NorroNix.Connections.Electra.Services;
using NorroNix.Connections.Electra.Services.Contracts;
using NorroNix.Domain.Services;
using NorroNix.Domain.Services.Implementations;
using NorroNix.IPC.Client;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Connections.Electra
{
    public static class ElectraModule
    {
        public static IServiceCollection AddElectraConnectionManager(this IServiceCollection services)
        {
            services.AddPipeClient();
            services.AddSingleton<IVpnConnectionManager, ElectraConnectionManager>();
            services.AddTransient<IAuthorizationApi, AuthorizationApi>();
            services.AddTransient<IKeyPairService, KeyPairService>();
            services.AddTransient<IWireGuardApi, WireGuardApi>();
            services.AddSingleton<IWireGuardService, WireGuardService>();
            services.AddTransient<IEndpointChecker, EndpointChecker>();
            return services;
        }
    }
}
