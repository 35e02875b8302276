/*
 * Registers the network adapter services with dependency injection, both as transient, binding the
 * local network service and the wrapper around the static NetworkInterface queries it depends on.
 */
using NorroNix.Domain.Services;
using NorroNix.NetworkAdapter.Services;
using NorroNix.NetworkAdapter.Services.Implementations;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.NetworkAdapter
{
    public static class NetworkAdapterModule
    {
        public static IServiceCollection AddNetworkAdapterModule(this IServiceCollection services)
        {
            services.AddTransient<ILocalNetworkService, LocalNetworkService>();

            services.AddTransient<INetworkInterface, NetworkInterfaceWrapper>();

            return services;

        }
    }
}
