/*
 * Registers the HTTP layer's services: a singleton certificate pinning service, a named "default"
 * HTTP client, and a transient request handler that resolves that client by name. Each primary
 * handler the factory builds checks server certificates through the pinning service's callback.
 */
using System;
using System.Net.Http;
using System.Net.Security;
using System.Reflection;
using NorroNix.Domain.Services;
using NorroNix.Http.Services;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Http
{
    public static class HttpModule
    {
        public static IServiceCollection AddAtlasHttpMessageHandler(this IServiceCollection services)
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
            var os = $"{Environment.OSVersion.Platform}/{Environment.OSVersion.Version}";
            var userAgent = "norronix-windows/" + version + " " + os;

            services.AddSingleton<ICertificatePinningService, CertificatePinningService>();

            services.AddHttpClient("default", client =>
            {
                client.Timeout = TimeSpan.FromSeconds(20);
                client.DefaultRequestHeaders.Add("User-Agent", userAgent);
                client.DefaultRequestHeaders.Add("X-Client-ID", "Windows");
            })
            .SetHandlerLifetime(TimeSpan.FromSeconds(2))
            .ConfigurePrimaryHttpMessageHandler(serviceProvider =>
            {
                // Each handler build resolves this singleton, so every pooled handler, recycled
                // after two seconds, shares one pinning instance.
                var certificatePinningService = serviceProvider.GetRequiredService<ICertificatePinningService>();

                return new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = certificatePinningService.PinPublicKeyHttp,
                };
            });

            // Transient registration means each resolve creates a new handler and requests a fresh
            // "default" client from the factory.
            services.AddTransient<IAtlasHttpMessageHandler, AtlasHttpMessageHandler>();

            return services;
        }
    }
}
