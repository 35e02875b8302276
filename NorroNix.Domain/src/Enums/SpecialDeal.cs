/*
 * Has the same three members in the same order as DiscountBanner, so their numeric values line up.
 */
namespace NorroNix.Domain.Enums;

public enum SpecialDeal
{
    None,
    
    SummerSale,

    BlackFriday,
}
