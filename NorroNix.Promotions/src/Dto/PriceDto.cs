/*
 * One plan from the plans response; PremiumPriceService copies it into domain offers, scaling
 * Discount by 100 and converting SubscriptionPeriod from a code.
 */
namespace NorroNix.Promotions.Dto;

internal class PriceDto {
    public decimal Discount { get; set; }
    public string Identifier { get; set; }
    public int Id { get; set; }
    public decimal Price { get; set; }
    public decimal PricePerMonth { get; set; }
    public string SubscriptionPeriod { get; set; }
    public string Store { get; set; }
    public string Title { get; set; }
    public string TrialPeriod { get; set; }
    public string Offering { get; set; }
}
