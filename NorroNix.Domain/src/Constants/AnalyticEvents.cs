/*
 * Defines fixed event name strings, one constant per user action or app state, covering areas such
 * as connecting, upgrading, signing in, banners, settings and the shield screen. The values are
 * mostly lower snake_case, and many do not mirror their constant name. To trace an event, search
 * for the string value rather than the identifier. New constants are plain strings with no shared
 * prefix logic, so each value has to be written out in full.
 */
namespace NorroNix.Domain.Constants
{
    public static class AnalyticEvents
    {
        /// <summary>
        /// The pop-up strings share the prefix "cant_connect_pop_up_" and end in cancel, view or
        /// continue. The continue value is declared further down with CantConnectContinue.
        /// </summary>
        public const string CantConnectCancel = "cant_connect_pop_up_cancel";

        public const string CantConnectShow = "cant_connect_pop_up_view";

        public const string VpnDisconnect = "vpn_disconnect";

        /// <summary>
        /// This value has no "pop_up" segment, so it is a separate string from the three pop-up
        /// events.
        /// </summary>
        public const string CantConnectVpn = "cant_connect_vpn";

        public const string PremiumServerClick = "premium_server_click";

        public const string AccountSignOut = "account_sign_out";

        public const string ReconnectAfterSleep = "reconnect_after_sleep";

        public const string AccountUpgrade = "account_upgrade";

        public const string DataCapReferralOpen = "datacap_referral_open";

        public const string AutoLaunchYes = "auto_launch_yes";

        public const string AutoLaunchNo = "auto_launch_no";

        public const string TaskbarNotificationsEnabled = "taskbar_notifications_enabled";

        public const string TaskbarNotificationsDisabled = "taskbar_notifications_disabled";

        public const string SettingsApiUpdate = "settings_api_update";

        public const string CheckForUpdate = "check_for_update";

        public const string HomeUpgrade = "home_upgrade";

        public const string MainUpgrade = "main_upgrade";

        public const string TrayUpgrade = "tray_upgrade";

        public const string RenewClick = "renew_click";

        /// <summary>
        /// This value and the next two keep a camel-case segment ("redeemCode", "signOut"). The
        /// strings are case-sensitive, so writing them in lower case gives different values.
        /// </summary>
        public const string RedeemCodeViewBack = "redeemCode_view_back";

        public const string SignOutViewBack = "signOut_view_back";

        public const string RedeemCodeViewButton = "redeemCode_view_button";

        public const string SettingsRedeemCode = "settings_redeem_code";

        public const string SettingsUpdate = "settings_update";

        public const string Install = "install";

        public const string SignInSuccess = "sign_in_success";

        public const string SignInFailed = "sign_in_failed";

        public const string UpgradeViewBack = "upgrade_view_back";

        /// <summary>
        /// The value is just "plan_click", without the "upgrade_view" prefix that the constant name
        /// suggests.
        /// </summary>
        public const string UpgradeViewPlanClick = "plan_click";

        public const string VerifyBack = "verify_back";

        public const string VpnCancel = "vpn_cancel";

        public const string VpnStart = "vpn_start";

        public const string VpnStop = "vpn_stop";

        public const string VpnPause = "vpn_pause";

        /// <summary>
        /// Despite the VpnPause-like name, the value starts with "tray_app_", like TrayAppOpen and
        /// TrayAppClose.
        /// </summary>
        public const string QuickConnectVpnPause = "tray_app_pause";

        public const string VpnContinue = "vpn_continue";

        public const string MaintenanceView = "maintenance_view";

        public const string AppOpen = "app_open";

        public const string AppClose = "app_close";

        public const string TrayAppOpen = "tray_app_open";

        public const string TrayAppClose = "tray_app_close";

        /// <summary>
        /// The value writes "killswitch" as one word, while the identifier splits it. The disabled
        /// variant follows the same spelling.
        /// </summary>
        public const string KillSwitchEnabled = "killswitch_enabled";

        public const string KillSwitchDisabled = "killswitch_disabled";

        public const string VpnSuccess = "vpn_success";

        public const string VpnProtocolChange = "vpn_protocol_change";

        public const string DeletedTrackersDialogViewBack = "deletedtrackersdialog_view_back";

        public const string SwitchToWireGuardViewProceed = "switchtowireguard_view_proceed";

        public const string SwitchToWireGuardViewBack = "switchtowireguard_view_back";

        public const string UpgradeSubscribe = "upgrade_subscribe";

        /// <summary>
        /// The word order is reversed compared with the name ("upgrade_datacap"), unlike
        /// DataCapReferralOpen, which starts with "datacap_".
        /// </summary>
        public const string DataCapUpgrade = "upgrade_datacap";

        public const string BannerClick = "banner_click";

        public const string BannerView = "banner_view";

        public const string UpgradeScreenView = "upgrade_screen_view";

        /// <summary>
        /// The value is "data_breach_scan" and does not contain the words "email" or "added".
        /// </summary>
        public const string DataBreachEmailAdded = "data_breach_scan";

        public const string RenewPlan = "renew_plan";

        public const string CodeResend = "code_resend";

        public const string CodeSubmit = "code_submit";

        public const string SignInCodeUse = "signin_code_use";

        public const string SignInCodeFocus = "signin_code_focus";

        public const string SignInStart = "signin_start";

        public const string LogInStart = "login_start";

        public const string LinkSend = "link_send";

        public const string LinkResend = "link_resend";

        public const string EmailFocus = "email_focus";

        public const string LanguageChange = "language_change";

        public const string HelpCenterClick = "help_center_click";

        public const string PrivacyPolicyClick = "privacy_policy_click";

        /// <summary>
        /// The value uses the short form "tos" rather than spelling out terms of service.
        /// </summary>
        public const string TermsOfServiceClick = "tos_click";

        public const string AndroidDownload = "android_download";

        public const string IosDownload = "ios_download";

        public const string CantConnectContinue = "cant_connect_pop_up_continue";

        public const string BannerClose = "banner_close";

        /// <summary>
        /// The shield strings come in two separate pairs: on/off and enabled/disabled. These are
        /// four distinct values and are not aliases of each other.
        /// </summary>
        public const string ShieldView = "shield_view";

        public const string ShieldOff = "shield_off";

        public const string ShieldOn = "shield_on";

        public const string ShieldDisabled = "shield_disabled";

        public const string ShieldEnabled = "shield_enabled";

        public const string ShieldUpgradeView = "shield_upgrade_view";
        
        /// <summary>
        /// These five values share the "settings_" prefix, followed by the name of the setting.
        /// </summary>
        public const string SettingsAppAppearance = "settings_app_appearance";
        public const string SettingsAutoConnect = "settings_auto_connect";
        public const string SettingsQuickConnect = "settings_quick_connect";
        public const string SettingsCloseToTray = "settings_close_to_tray";
        public const string SettingsAnalytics = "settings_analytics";

        /// <summary>
        /// A single generic value with no action suffix, unlike the view/back/click pattern used
        /// elsewhere.
        /// </summary>
        public const string MessageDialog = "message_dialog";
    }
}
