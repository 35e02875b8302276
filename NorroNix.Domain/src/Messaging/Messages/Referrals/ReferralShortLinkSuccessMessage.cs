/*
 * Immutable message carrying the short link string, fixed at construction.
 */
namespace NorroNix.Domain.Messaging.Messages.Referrals;

public class ReferralShortLinkSuccessMessage : IMessage
{
    public ReferralShortLinkSuccessMessage(string shortLink)
    {
        ShortLink = shortLink;
    }

    public string ShortLink { get; }
}
