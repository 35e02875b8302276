/*
 * Top-level body posted to the short-link service, wrapping one DynamicLinkInfo.
 */
namespace NorroNix.Promotions.Dto
{
    internal class ReferralRequest
    {
        public DynamicLinkInfo DynamicLinkInfo { get; set; }
    }
}
