/*
 * Contract for fetching the raw premium plan listing, which PremiumOffersService consumes.
 */
using System.Threading.Tasks;
using NorroNix.Promotions.Dto.Payments;

namespace NorroNix.Promotions.Services.Contracts
{
    internal interface IPremiumOffersApi
    {
        Task<PremiumPlanOffers> GetOfferInfoAsync();
    }
}
