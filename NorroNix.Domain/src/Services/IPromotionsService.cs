/*
 * Fetches the user's referral link and referral statistics and redeems promo codes; every call is
 * asynchronous and takes a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Domain.Dto.Referrals;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Referral link and statistics, and promo codes.
    /// </summary>
    public interface IPromotionsService
    {
        Task<ReferralLinkDto> GetReferralLinkAsync(CancellationToken cancellationToken);

        Task<ReferralStatsDto> GetReferralStatsAsync(CancellationToken cancellationToken);

        Task<bool> RedeemCodeAsync(string promoCode, CancellationToken cancellationToken);
    }
}
