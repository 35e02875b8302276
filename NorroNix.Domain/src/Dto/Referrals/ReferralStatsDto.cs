/*
 * Holds three referral counts: days for each side of a referral, and the number of accepted
 * invitations.
 */
namespace NorroNix.Domain.Dto.Referrals
{
    public class ReferralStatsDto
    {
        public int BeingReferredDays { get; set; }

        public int ReferringUsersDays { get; set; }

        public int AcceptedInvitations { get; set; }
    }
}
