/*
 * Registers the RAS services and the IKEv2 manager as the singleton IVpnConnectionManager, so the
 * container starts a single watcher.
 */
using NorroNix.Connections.IKEv2.Ras.Infrastructure;
using NorroNix.Domain.Services;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Connections.IKEv2;

public static class IKEv2Module
{
	public static IServiceCollection AddIKEv2ConnectionManager(this IServiceCollection services)
	{
		services.AddRasService();
		services.AddSingleton<IVpnConnectionManager, IKEv2ConnectionManager>();
		return services;
	}
}
