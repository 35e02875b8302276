/*
 * Registers the Electra and IKEv2 handlers, then the protocol-routing decorator as
 * IVpnConnectionManager.
 */
using NorroNix.Connections.Electra;
using NorroNix.Connections.IKEv2;
using NorroNix.Domain.Services;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Connections;

public static class ConnectionsModule
{
    public static IServiceCollection AddConnections(this IServiceCollection services)
    {
        //Electra
        services.AddElectraConnectionManager();
        //IKEv2 https://tools.ietf.org/html/rfc7296
        services.AddIKEv2ConnectionManager();

        // Microsoft DI resolves a single IVpnConnectionManager to its last registration, so this
        // line must stay after the handler registrations for consumers to receive the decorator.
        services.AddTransient<IVpnConnectionManager, ConnectionsDecorator>();
        return services;
    }
}
