/*
 * Data shapes for the premium plan listing returned by the V4 plans endpoint. PremiumPlanOffers
 * wraps PremiumPlans, whose Products and AddOns are lists of Offer. Each Offer carries its own
 * pricing plus an optional CouponDiscounts block with alternative pricing, which
 * PremiumOffersService reads in place of the Offer's own price fields when present. UpdatedOffer
 * has the same eight fields as CouponDiscounts.
 */
using System.Collections.Generic;
using NorroNix.Promotions.Dto.Payments;

namespace NorroNix.Promotions.Dto
{
    public class PremiumPlans
    {
        public IList<Offer> Products { get; set; }
        public IList<Offer> AddOns { get; set; }
    }

    public class CouponDiscounts
    {
        public double Price { get; set; }
        public string SubscriptionPeriod { get; set; }
        public double Discount { get; set; }
        public double PricePerMonth { get; set; }
        public string ExtraTime { get; set; }
        public int BadgeAmount { get; set; }
        public double ComparativeFinalPrice { get; set; }
        public string Coupon { get; set; }
    }
}

namespace NorroNix.Promotions.Dto.Payments
{
    public class PremiumPlanOffers
    {
        public PremiumPlans Plans { get; set; }
    }

    public class Offer
    {
        public int BadgeAmount { get; set; }
        public double ComparativeFinalPrice { get; set; }
        public string Currency { get; set; }
        public double Discount { get; set; }
        public int Id { get; set; }
        public string Identifier { get; set; }
        public string Offering { get; set; }
        public double Price { get; set; }
        public double PricePerMonth { get; set; }
        public string RecurrenceType { get; set; }
        public string Store { get; set; }
        public string SubscriptionPeriod { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// When null, PremiumOffersService falls back to this Offer's own Price, PricePerMonth,
        /// Discount, ComparativeFinalPrice and BadgeAmount.
        /// </summary>
        public CouponDiscounts CouponDiscounts { get; set; }
    }

    public class UpdatedOffer
    {
        public int BadgeAmount { get; set; }
        public double ComparativeFinalPrice { get; set; }
        public string Coupon { get; set; }
        public double Discount { get; set; }
        public string ExtraTime { get; set; }
        public double Price { get; set; }
        public double PricePerMonth { get; set; }
        public string SubscriptionPeriod { get; set; }
    }
}
