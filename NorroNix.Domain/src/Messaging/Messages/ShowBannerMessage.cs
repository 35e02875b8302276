/*
 * Immutable message carrying one DiscountBanner value, which is fixed at construction.
 */
using NorroNix.Domain.Enums;

namespace NorroNix.Domain.Messaging.Messages;

public class ShowBannerMessage : IMessage
{
    public ShowBannerMessage(DiscountBanner activeBanner)
    {
        ActiveBanner = activeBanner;
    }

    public DiscountBanner ActiveBanner { get; }
}
