/*
 * Immutable message wrapping one ReferralStatsDto, which is fixed at construction and passed along
 * as given.
 */
using NorroNix.Domain.Dto.Referrals;

namespace NorroNix.Domain.Messaging.Messages.Referrals;

public class ReferralStatsSuccessMessage : IMessage
{
    public ReferralStatsSuccessMessage(ReferralStatsDto referralStats)
    {
        ReferralStats = referralStats;
    }

    public ReferralStatsDto ReferralStats { get; }
}
