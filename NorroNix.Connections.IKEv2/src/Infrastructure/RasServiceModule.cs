/*
 * Registers the RAS services, the native wrapper and the factories with dependency injection,
 * along with the AutoMapper profile used for entry mapping. Every service is transient, so each
 * resolution builds a new instance with its own state.
 */
using Microsoft.Extensions.DependencyInjection;
using NorroNix.Connections.IKEv2.Ras.Factories;
using NorroNix.Connections.IKEv2.Ras.Factories.Contracts;
using NorroNix.Connections.IKEv2.Ras.Native;
using NorroNix.Connections.IKEv2.Ras.Native.Contracts;
using NorroNix.Connections.IKEv2.Ras.Services;
using NorroNix.Connections.IKEv2.Ras.Services.Contracts;

namespace NorroNix.Connections.IKEv2.Ras.Infrastructure;

public static class RasServiceModule
{
	public static IServiceCollection AddRasService(this IServiceCollection services)
	{
		services.AddAutoMapper(typeof(RasAutoMapperProfile));
		services.AddTransient<IRasApi32, RasApi32>();
		services.AddTransient<IStructFactory, StructFactory>();
		services.AddTransient<IExceptionFactory, ExceptionFactory>();
		services.AddTransient<IVpnEntryFactory, VpnEntryFactory>();
		services.AddTransient<IPhoneBookService, PhoneBookServiceX64>();
		// Qualified so that the project's own ManualResetEvent is bound rather than the
		// System.Threading type of the same name.
		services.AddTransient<IManualResetEvent, Services.ManualResetEvent>();
		services.AddTransient<IRasDial, RasDial>();
		services.AddTransient<IRasDialer, RasDialer>();
		// Because it is transient, each consumer gets a separate watcher with its own stop token
		// and its own tracked connection.
		services.AddTransient<IRasConnectionWatcher, RasConnectionWatcher>();
		services.AddTransient<IRasEnumConnections, RasEnumConnections>();
		services.AddTransient<IRasGetConnectStatus, RasGetConnectStatus>();
		services.AddTransient<IRasHangUp, RasHangUp>();
		return services;
	}
}
