/*
 * Defines string constants whose values are produced by nameof, so each value is exactly its own
 * identifier.
 */
namespace NorroNix.Domain.Constants
{
    public static class ActionNames
    {
        /// <summary>
        /// For example, AnalyticsAgreement holds the text "AnalyticsAgreement". Renaming any member
        /// here also changes its string value, because nameof follows the identifier.
        /// </summary>
        public const string AnalyticsAgreement = nameof(AnalyticsAgreement);
        public const string MinimizeToTray = nameof(MinimizeToTray);
        public const string InstallationId = nameof(InstallationId);
        public const string PressToConnect = nameof(PressToConnect);
        public const string DataBreachInfoShown = nameof(DataBreachInfoShown);
        public const string AllowToastNotifications = nameof(AllowToastNotifications);
        public const string UnlockPrivacyProServersDialogShown = nameof(UnlockPrivacyProServersDialogShown);
        public const string ApplicationLanguageSet = nameof(ApplicationLanguageSet);
        public const string BlackFridayBannerActive = nameof(BlackFridayBannerActive);
        public const string ChristmasBannerActive = nameof(ChristmasBannerActive);
        public const string SummerSaleBannerActive = nameof(SummerSaleBannerActive);
        public const string FeedbackEntered = nameof(FeedbackEntered);
        public const string SpringDealBannerActive = nameof(SpringDealBannerActive);
        public const string LocalNetworkAccessSet = nameof(LocalNetworkAccessSet);
    }
}
