/*
 * Registers the promotions services and the plan-offer API client for dependency injection, each
 * as transient, so every resolution builds a new instance. PremiumOffersService receives the
 * IPremiumOffersApi registered here.
 */
using NorroNix.Domain.Services;
using NorroNix.Promotions.Services;
using NorroNix.Promotions.Services.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Promotions
{
    public static class PromotionsModule
    {
        public static IServiceCollection AddPromotionsModule(this IServiceCollection services)
        {
            services.AddTransient<IPromotionsService, PromotionsService>();
            services.AddTransient<IPremiumOffersService, PremiumOffersService>();
            services.AddTransient<IPremiumOffersApi, PremiumOffersApi>();
            return services;
        }
    }
}
