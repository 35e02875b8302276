namespace NorroNix.Domain.Dto
{
    /// <summary>
    /// A premium plan on offer, with the coupon's price where one applies.
    /// </summary>
    public class PremiumOfferDto
    {
        public int BadgeAmount { get; set; }

        public double ComparativeFinalPrice { get; set; }

        public string Coupon { get; set; }

        public string Currency { get; set; }

        public double Discount { get; set; }

        public string ExtraTime { get; set; }

        public string Offering { get; set; }

        public double Price { get; set; }

        public double PricePerMonth { get; set; }

        public string SubscriptionPeriod { get; set; }
    }
}
