/*
 * Carries one referral short link as a string.
 */
namespace NorroNix.Domain.Dto.Referrals
{
    public class ReferralLinkDto
    {
        public string ShortLink { get; set; }
    }
}
