/*
 * Holds fixed web addresses: store pages, help articles, legal pages and many variants of one
 * purchase page. Most purchase links share the same "get" path and utm_campaign=windows, and
 * differ only in their utm_term value. Adding a new entry point means adding a new constant with
 * its own utm_term. A few constants hold identical strings, so each has to be edited separately.
 */
namespace NorroNix.Domain.Constants
{
    public static class Urls
    {
        /// <summary>
        /// The referrer query value is already percent-encoded (%3D, %26) and must stay as written.
        /// Passing it through URL encoding again would double-encode it.
        /// </summary>
        public const string AndroidAppUrl =
            "https://play.google.com/store/apps/details?id=com.norronix.free.android.proxy.secure&referrer=af_tranid%3D4rFFIdob6YSyjiRuYbC2pQ%26shortlink%3Dd3afcaaa%26c%3Dwebsite%26pid%3DWebsite";

        /// <summary>
        /// The help article links contain a fixed en-us locale segment in their path.
        /// </summary>
        public const string KillSwitchDescription =
            "https://help.norronix.example/hc/en-us/articles/360016403939-What-is-a-kill-switch-Does-the-VPN-have-it-";

        public const string GetNorroNix = "https://norronix.example/get?utm_campaign=windows&utm_term=renewplan";

        public const string GetNorroNixLiveChat = "https://norronix.example/get?utm_campaign=windows&utm_term=live_chat";

        /// <summary>
        /// The help center root, without an article path or query string.
        /// </summary>
        public const string HelpUrl = "https://help.norronix.example/hc";

        public const string LoginUrl = "https://account.norronix.example/login";

        public const string ReferFriendUrl = "https://norronix.example/refer-a-friend";

        public const string IosAppUrl = "https://apps.apple.com/US/app/id1492044252?mt=8";

        public const string LinuxAppUrl = "https://norronix.example/vpn-for-linux";

        public const string ParameterIncorrectTroubleshootUrl =
            "https://help.norronix.example/hc/en-us/articles/360018325660-How-to-fix-Parameter-is-incorrect-87-issue-on-Windows";

        /// <summary>
        /// The legal page links use utm_medium and utm_source instead of the utm_campaign and
        /// utm_term pair used by the purchase links.
        /// </summary>
        public const string PrivacyPolicyUrl =
            "https://norronix.example/privacy-policy?utm_medium=Windows&utm_source=Support";

        public const string TermsOfServiceUrl =
            "https://norronix.example/terms-of-service?utm_medium=Windows&utm_source=Support";

        public const string UnlockMultiHopServersUrl = "https://norronix.example/get?utm_campaign=windows&utm_term=multihoplist";

        public const string UnlockPrivacyProServerUrl =
            "https://norronix.example/get?utm_campaign=windows&utm_term=privacyprolist";

        public const string UnlockSafeSwapServersUrl = "https://norronix.example/get?utm_campaign=windows&utm_term=safeswaplist";

        public const string UnlockStreamingServersUrl =
            "https://norronix.example/get?utm_campaign=windows&utm_term=streaminglist";

        public const string UpgradeAccountScreenUrl = "https://norronix.example/get?utm_campaign=windows&utm_term=settings";

        /// <summary>
        /// This value and UpgradeBreachAdvancedInfoUrl are the same string, with
        /// utm_term=data_monitor.
        /// </summary>
        public const string UpgradeAddNewEmailUrl = "https://norronix.example/get?utm_campaign=windows&utm_term=data_monitor";

        public const string UpgradeBreachAdvancedInfoUrl = "https://norronix.example/get?utm_campaign=windows&utm_term=data_monitor";
        
        public const string UpgradeDataCapDialogUrl = "https://norronix.example/get?utm_campaign=windows&utm_term=data_cap_pop_up";

        public const string UpgradeServerListPremiumButtonUrl = "https://norronix.example/get?utm_campaign=windows&utm_term=server_list_cta";

        public const string UpgradeTrackerBlockerDialogUrl =
            "https://norronix.example/get?utm_campaign=windows&utm_term=tracker_blocker";

        public const string UpgradeUpgradeScreenUrl =
            "https://norronix.example/get?utm_campaign=windows&utm_term=upgrade_screen";
        
        /// <summary>
        /// The seasonal utm_term values mix styles: "upgrade_screen_summer" here, and camel-case
        /// "blackFriday" in the next two Black Friday links.
        /// </summary>
        public const string UpgradeUpgradeScreenSummerSaleUrl =
            "https://norronix.example/get?utm_campaign=windows&utm_term=upgrade_screen_summer";
        
        public const string UpgradeScreenBlackFridayUrl =
            "https://norronix.example/get?utm_campaign=windows&utm_term=upgrade_screen_blackFriday";

        public const string UpgradeUpgradeScreenRenewUrl =
            "https://norronix.example/get?utm_campaign=windows&utm_term=renew_screen";

        /// <summary>
        /// The download and deals pages carry no tracking query parameters.
        /// </summary>
        public const string DownloadNorroNix =
            "https://norronix.example/download";

        public const string DealsPage =
            "https://norronix.example/deals";

        public const string SummerBannerPage =
            "https://norronix.example/get?utm_campaign=windows&utm_term=banner_summer";

        public const string BlackFridayBannerPage =
            "https://norronix.example/get?utm_campaign=windows&utm_term=banner_blackFriday";

        /// <summary>
        /// This constant and EndOfApplicationUsagePage hold the same announcement address.
        /// </summary>
        public const string CustomBannerUserPage = "https://norronix.example/blog/announcement";
        
        public const string EndOfApplicationUsagePage = "https://norronix.example/blog/announcement";
        
    }
}
