/*
 * Turns the raw plan listing into a flat list of PremiumOfferDto. GetOffersAsync passes a null
 * from IPremiumOffersApi straight through; otherwise it maps each entry of Plans.Products in order
 * and leaves AddOns out. A product with a CouponDiscounts block is priced from that block, and one
 * without it is priced from its own fields.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Services;
using NorroNix.Promotions.Dto.Payments;
using NorroNix.Promotions.Services.Contracts;

namespace NorroNix.Promotions.Services
{
    internal class PremiumOffersService : IPremiumOffersService
    {
        private readonly IPremiumOffersApi _premiumOffersApi;

        public PremiumOffersService(IPremiumOffersApi premiumOffersApi)
        {
            _premiumOffersApi = premiumOffersApi;
        }

        public async Task<List<PremiumOfferDto>> GetOffersAsync()
        {
            var offerResponse = await _premiumOffersApi.GetOfferInfoAsync();
            if (offerResponse == null)
            {
                return null;
            }

            return MapUpdatedOfferInfo(offerResponse);
        }

        /// <summary>
        /// Plans and Products must be non-null. A null in either throws NullReferenceException,
        /// which nothing here catches, so it reaches the caller of GetOffersAsync. An empty
        /// Products list yields an empty, non-null list.
        /// </summary>
        private List<PremiumOfferDto> MapUpdatedOfferInfo(PremiumPlanOffers premiumPlanOffers)
        {
            var offers = new List<PremiumOfferDto>();
            foreach (var product in premiumPlanOffers.Plans.Products)
            {
                if (product.CouponDiscounts != null)
                {
                    // Coupon prices replace the base ones: for example, a product with Price 59.99
                    // and CouponDiscounts.Price 39.99 yields a DTO Price of 39.99. Currency,
                    // Offering and SubscriptionPeriod still come from the product, even though
                    // CouponDiscounts has its own SubscriptionPeriod.
                    var updatedProduct = new PremiumOfferDto
                    {
                        Price = product.CouponDiscounts.Price,
                        PricePerMonth = product.CouponDiscounts.PricePerMonth,
                        Discount = product.CouponDiscounts.Discount,
                        ComparativeFinalPrice = product.CouponDiscounts.ComparativeFinalPrice,
                        Currency = product.Currency,
                        BadgeAmount = product.CouponDiscounts.BadgeAmount,
                        Offering = product.Offering,
                        Coupon = product.CouponDiscounts.Coupon,
                        ExtraTime = product.CouponDiscounts.ExtraTime,
                        SubscriptionPeriod = product.SubscriptionPeriod
                    };

                    offers.Add(updatedProduct);
                }
                else
                {
                    // Without a coupon, the DTO's Coupon and ExtraTime stay at their defaults.
                    var updatedProduct = new PremiumOfferDto
                    {
                        Price = product.Price,
                        PricePerMonth = product.PricePerMonth,
                        Discount = product.Discount,
                        ComparativeFinalPrice = product.ComparativeFinalPrice,
                        Currency = product.Currency,
                        BadgeAmount = product.BadgeAmount,
                        Offering = product.Offering,
                        SubscriptionPeriod = product.SubscriptionPeriod
                    };

                    offers.Add(updatedProduct);
                }
            }

            return offers;
        }
    }
}
