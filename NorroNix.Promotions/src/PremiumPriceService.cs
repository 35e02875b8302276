/*
 * Turns the plan list fetched through IPremiumPriceApi into domain results: either the single plan
 * with the highest discount, or one offer per plan. Each call fetches the plans afresh. A null
 * fetch result becomes an empty BestOffer or an empty list rather than an error.
 */
namespace NorroNix.Promotions;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Services;
using NorroNix.Promotions.Converters;
using NorroNix.Promotions.Services.Contracts;

internal class PremiumPriceService : IPremiumPriceService {
    private readonly IPremiumPriceApi _premiumPriceApi;

    public PremiumPriceService(IPremiumPriceApi premiumPriceApi) {
        _premiumPriceApi = premiumPriceApi;
    }

    public async Task<BestOffer> GetBestOfferAsync() {
        var prices = await _premiumPriceApi.GetPremiumPriceAsync();
        if (prices == null) {
            return new BestOffer();
        }

        // Picks the first plan, in list order, whose discount equals the largest; if two plans
        // both have 0.30, the earlier one wins. An empty list yields null without Max ever being
        // evaluated.
        var bestOfferPrice = prices.Plans.FirstOrDefault(p =>
            p.Discount == prices.Plans.Max(s => s.Discount));

        if (bestOfferPrice == null) {
            return new BestOffer();
        }

        // Discount is scaled by 100 and truncated by the int cast, so 0.255 becomes 25.
        return new BestOffer {
            Discount = (int)(bestOfferPrice.Discount * 100),
            PricePerMonth = bestOfferPrice.PricePerMonth
        };
    }

    public async Task<IList<PremiumPlanOffer>> GetPremiumPricesAsync() {
        var prices = await _premiumPriceApi.GetPremiumPriceAsync();

        if (prices == null) {
            return new List<PremiumPlanOffer>();
        }

        var planOffers = new List<PremiumPlanOffer>(prices.Plans.Count);
        // Offers keep the order of the fetched plans, and each is converted the same way as in
        // GetBestOfferAsync.
        foreach (var price in prices.Plans) {
            var planOffer = new PremiumPlanOffer {
                Id = price.Id,
                Discount = (int)(price.Discount * 100),
                Price = price.Price,
                PricePerMonth = price.PricePerMonth,
                Period = SubscriptionPeriodConverter.SubscriptionPeriodFromCode(price.SubscriptionPeriod),
                Title = price.Title,
                TrialPeriod = price.TrialPeriod,
                Identifier = price.Identifier,
                Offering = price.Offering,
                Store = price.Store
            };

            planOffers.Add(planOffer);
        }

        return planOffers;
    }
}
