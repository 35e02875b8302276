/*
 * Two upgrade dialog variants. Default is 0.
 */
namespace NorroNix.Domain.Enums
{
    public enum UpgradeDialogType
    {
        Default,

        PremiumOffers
    }
}
