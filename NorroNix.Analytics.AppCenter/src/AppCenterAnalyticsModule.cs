/*
 * Registers the App Center analytics services as singletons, then starts the App Center SDK with
 * Analytics and Crashes. The SDK is therefore running as soon as this extension is called, before
 * any registered service is resolved. Only AnalyticsService is registered under a public contract;
 * the other services are its helpers.
 */
using NorroNix.Analytics.AppCenter.Services;
using NorroNix.Analytics.AppCenter.Services.Contracts;
using NorroNix.Analytics.AppCenter.Wrappers;
using NorroNix.Domain.Services;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.DependencyInjection;
using System.Globalization;

namespace NorroNix.Analytics.AppCenter
{
    /// <summary>
    /// Analytics Module
    /// </summary>
    public static class AppCenterAnalyticsModule
    {
        private const string AppSecret = "<app-center-secret>";

        /// <summary>
        /// IoC Analytics AppCenter
        /// </summary>
        /// <param name="services">Services</param>
        /// <returns>services</returns>
        public static IServiceCollection AddAppCenterAnalytics(
            this IServiceCollection services)
        {
            // Inner services
            services.AddSingleton<IAppCenterApi, AppCenterApi>();
            services.AddSingleton<ILogRetrievalService, LogRetrievalService>();
            services.AddSingleton<IEnvironmentInfo, EnvironmentInfo>();
            services.AddSingleton<IConsentService, ConsentService>();

            // Public services
            services.AddSingleton<IAnalyticsService, AnalyticsService>();

            // The country code comes from the current region's two-letter ISO name and is set
            // before Start is called.
            Microsoft.AppCenter.AppCenter.SetCountryCode(RegionInfo.CurrentRegion.TwoLetterISORegionName);
            Microsoft.AppCenter.AppCenter.Start(AppSecret, typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Crashes));

            return services;
        }
    }
}
