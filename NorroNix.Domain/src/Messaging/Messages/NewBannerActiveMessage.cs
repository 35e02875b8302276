/*
 * Carries one DiscountBanner value as an IMessage; the getter-only property is assigned once by
 * the constructor.
 */
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class NewBannerActiveMessage : IMessage
    {
        public NewBannerActiveMessage(DiscountBanner discountBanner)
        {
            DiscountBanner = discountBanner;
        }

        public DiscountBanner DiscountBanner { get; }
    }
}
