/*
 * Wires the breaches feature into a service collection by registering a single service mapping.
 */
using NorroNix.Breaches.Services;
using NorroNix.Domain.Services;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Breaches
{
    public static class BreachesModule
    {
        public static IServiceCollection AddBreachesModule(this IServiceCollection services)
        {
            // Transient lifetime means each resolution of IBreachesService builds a new
            // BreachesService instance.
            _ = services.AddTransient<IBreachesService, BreachesService>();

            return services;
        }
    }
}
