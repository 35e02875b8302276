/*
 * Registers the AppCenter and Hermes analytics sinks, then the decorator that forwards each call
 * to them.
 */
using NorroNix.Analytics.AppCenter;
using NorroNix.Analytics.Hermes;
using NorroNix.Domain.Services;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Analytics;

public static class AnalyticsModule
{
    public static IServiceCollection AddAnalytics(this IServiceCollection services)
    {
        services.AddAppCenterAnalytics();
        services.AddHermesAnalytics();

        // This registration comes last, so a single IAnalyticsService resolve returns the
        // decorator.
        services.AddTransient<IAnalyticsService, AnalyticsDecorator>();

        return services;
    }
}
