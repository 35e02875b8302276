/*
 * Registers the Hermes API client and AnalyticsService as singletons, so one service instance per
 * container holds the retry queue, consent flag and timer.
 */
using NorroNix.Analytics.Hermes.Services;
using NorroNix.Analytics.Hermes.Services.Contracts;
using NorroNix.Domain.Services;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Analytics.Hermes
{
    public static class HermesAnalyticsModule
    {
        public static IServiceCollection AddHermesAnalytics(this IServiceCollection services)
        {
            services.AddSingleton<IHermesAnalyticsApi, HermesAnalyticsApi>();

            services.AddSingleton<IAnalyticsService, AnalyticsService>();

            return services;
        }
    }
}
