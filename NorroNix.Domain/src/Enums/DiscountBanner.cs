/*
 * Discount banner choices. None is 0 and is therefore the default value.
 */
namespace NorroNix.Domain.Enums;

public enum DiscountBanner
{
    None,
    
    SummerSale,

    BlackFriday,
}
