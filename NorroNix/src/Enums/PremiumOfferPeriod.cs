/*
 * Offer lengths by implicit value: P1M to P12M are 0 to 11, P1Y to P6Y are 12 to 17, and Unknown
 * is 18.
 */
namespace NorroNix.Enums
{
    public enum PremiumOfferPeriod
    {
        P1M,
        P2M,
        P3M,
        P4M,
        P5M,
        P6M,
        P7M,
        P8M,
        P9M,
        P10M,
        P11M,
        P12M,
        P1Y,
        P2Y,
        P3Y,
        P4Y,
        P5Y,
        P6Y,
        Unknown
    }
}
