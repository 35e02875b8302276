/*
 * Command with a settable promo code string and no constructor.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class UserRedeemedCode : ICommand
{
    public string PromoCode { get; set; }
}
