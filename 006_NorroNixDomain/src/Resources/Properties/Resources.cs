using System.Globalization;
using System.Resources;

namespace NorroNix.Resources.Properties
{
    /// <summary>
    /// Strongly typed access to the texts in Resources.resx. The constructor is public so that XAML
    /// can bind to an instance through the "Resources" ObjectDataProvider.
    /// </summary>
    public class Resources
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("NorroNix.Resources.Properties.Resources", typeof(Resources).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string AccessMultiHopServers => ResourceManager.GetString(nameof(AccessMultiHopServers), Culture);
        public static string AccessPrivacyProServers => ResourceManager.GetString(nameof(AccessPrivacyProServers), Culture);
        public static string AccessSafeSwapServers => ResourceManager.GetString(nameof(AccessSafeSwapServers), Culture);
        public static string AccessVideoServers => ResourceManager.GetString(nameof(AccessVideoServers), Culture);
        public static string All => ResourceManager.GetString(nameof(All), Culture);
        public static string AlmostThere => ResourceManager.GetString(nameof(AlmostThere), Culture);
        public static string AreYouSure => ResourceManager.GetString(nameof(AreYouSure), Culture);
        public static string AreYouSureToCloseThisForm => ResourceManager.GetString(nameof(AreYouSureToCloseThisForm), Culture);
        public static string AtlasShieldBlockingDisableConfirmationDescription => ResourceManager.GetString(nameof(AtlasShieldBlockingDisableConfirmationDescription), Culture);
        public static string Attention => ResourceManager.GetString(nameof(Attention), Culture);
        public static string AutoConnectServerUnderMaintenanceHeading => ResourceManager.GetString(nameof(AutoConnectServerUnderMaintenanceHeading), Culture);
        public static string AutomaticResolution => ResourceManager.GetString(nameof(AutomaticResolution), Culture);
        public static string Cancel => ResourceManager.GetString(nameof(Cancel), Culture);
        public static string CantConnectToNorroNix => ResourceManager.GetString(nameof(CantConnectToNorroNix), Culture);
        public static string CantConnectVpn => ResourceManager.GetString(nameof(CantConnectVpn), Culture);
        public static string CantRetrieveServerInfo => ResourceManager.GetString(nameof(CantRetrieveServerInfo), Culture);
        public static string CantRetrieveUserInfo => ResourceManager.GetString(nameof(CantRetrieveUserInfo), Culture);
        public static string CertificateMissingMessage => ResourceManager.GetString(nameof(CertificateMissingMessage), Culture);
        public static string CheckNorroNixWorker => ResourceManager.GetString(nameof(CheckNorroNixWorker), Culture);
        public static string ClearTrackersDescription => ResourceManager.GetString(nameof(ClearTrackersDescription), Culture);
        public static string Close => ResourceManager.GetString(nameof(Close), Culture);
        public static string ConfirmationCodeSent => ResourceManager.GetString(nameof(ConfirmationCodeSent), Culture);
        public static string Connect => ResourceManager.GetString(nameof(Connect), Culture);
        public static string ConnectAnyway => ResourceManager.GetString(nameof(ConnectAnyway), Culture);
        public static string Connected => ResourceManager.GetString(nameof(Connected), Culture);
        public static string ConnectToFastest => ResourceManager.GetString(nameof(ConnectToFastest), Culture);
        public static string ContactSupportOrTryAgain => ResourceManager.GetString(nameof(ContactSupportOrTryAgain), Culture);
        public static string Continue => ResourceManager.GetString(nameof(Continue), Culture);
        public static string DarkMode => ResourceManager.GetString(nameof(DarkMode), Culture);
        public static string DataBreachAdvanceInfoPremiumDescription => ResourceManager.GetString(nameof(DataBreachAdvanceInfoPremiumDescription), Culture);
        public static string DataBreachEmailPremiumDescription => ResourceManager.GetString(nameof(DataBreachEmailPremiumDescription), Culture);
        public static string DeleteData => ResourceManager.GetString(nameof(DeleteData), Culture);
        public static string Disable => ResourceManager.GetString(nameof(Disable), Culture);
        public static string DisableCapital => ResourceManager.GetString(nameof(DisableCapital), Culture);
        public static string DisableKillSwitch => ResourceManager.GetString(nameof(DisableKillSwitch), Culture);
        public static string DisableKillSwitchDescription => ResourceManager.GetString(nameof(DisableKillSwitchDescription), Culture);
        public static string DisableKillSwitchTitle => ResourceManager.GetString(nameof(DisableKillSwitchTitle), Culture);
        public static string DisableKillSwitchWarningMessage => ResourceManager.GetString(nameof(DisableKillSwitchWarningMessage), Culture);
        public static string DownloadAndInstallNewVersion => ResourceManager.GetString(nameof(DownloadAndInstallNewVersion), Culture);
        public static string DownloadApplication => ResourceManager.GetString(nameof(DownloadApplication), Culture);
        public static string DoYouTrustThisNetwork => ResourceManager.GetString(nameof(DoYouTrustThisNetwork), Culture);
        public static string DoYouWantToContinue => ResourceManager.GetString(nameof(DoYouWantToContinue), Culture);
        public static string EmailAlreadyRegistered => ResourceManager.GetString(nameof(EmailAlreadyRegistered), Culture);
        public static string EmailRemoved => ResourceManager.GetString(nameof(EmailRemoved), Culture);
        public static string EmailSendFailed => ResourceManager.GetString(nameof(EmailSendFailed), Culture);
        public static string EmailSendFailedWarningMessage => ResourceManager.GetString(nameof(EmailSendFailedWarningMessage), Culture);
        public static string Enable => ResourceManager.GetString(nameof(Enable), Culture);
        public static string EnableAtlasShieldByReconnectingVPN => ResourceManager.GetString(nameof(EnableAtlasShieldByReconnectingVPN), Culture);
        public static string EnableTrackerBlocker => ResourceManager.GetString(nameof(EnableTrackerBlocker), Culture);
        public static string ErrorDescription => ResourceManager.GetString(nameof(ErrorDescription), Culture);
        public static string FailedTo => ResourceManager.GetString(nameof(FailedTo), Culture);
        public static string FailedToCreateWireGuardTunnel => ResourceManager.GetString(nameof(FailedToCreateWireGuardTunnel), Culture);
        public static string FailedToInstallUpdate => ResourceManager.GetString(nameof(FailedToInstallUpdate), Culture);
        public static string FailedToInstallUpdateWarningMessage => ResourceManager.GetString(nameof(FailedToInstallUpdateWarningMessage), Culture);
        public static string FailedToRemoveEmailDescription => ResourceManager.GetString(nameof(FailedToRemoveEmailDescription), Culture);
        public static string FailedToRemoveEmailTitle => ResourceManager.GetString(nameof(FailedToRemoveEmailTitle), Culture);
        public static string FailedToResolveBreach => ResourceManager.GetString(nameof(FailedToResolveBreach), Culture);
        public static string FailedToResolveBreachDescription => ResourceManager.GetString(nameof(FailedToResolveBreachDescription), Culture);
        public static string FailedToSendFeedbackMessage => ResourceManager.GetString(nameof(FailedToSendFeedbackMessage), Culture);
        public static string FailedToSignIn => ResourceManager.GetString(nameof(FailedToSignIn), Culture);
        public static string FailedToVerifyInstallerWarningMessage => ResourceManager.GetString(nameof(FailedToVerifyInstallerWarningMessage), Culture);
        public static string Fastest4KVideo => ResourceManager.GetString(nameof(Fastest4KVideo), Culture);
        public static string Fastest4KVideoServersDescription => ResourceManager.GetString(nameof(Fastest4KVideoServersDescription), Culture);
        public static string FastestLocation => ResourceManager.GetString(nameof(FastestLocation), Culture);
        public static string FollowSystem => ResourceManager.GetString(nameof(FollowSystem), Culture);
        public static string GotIt => ResourceManager.GetString(nameof(GotIt), Culture);
        public static string JustMakingSure => ResourceManager.GetString(nameof(JustMakingSure), Culture);
        public static string KillSwitch => ResourceManager.GetString(nameof(KillSwitch), Culture);
        public static string KillSwitchWarning => ResourceManager.GetString(nameof(KillSwitchWarning), Culture);
        public static string LightMode => ResourceManager.GetString(nameof(LightMode), Culture);
        public static string LocalChineseSimplified => ResourceManager.GetString(nameof(LocalChineseSimplified), Culture);
        public static string LocalChineseTraditional => ResourceManager.GetString(nameof(LocalChineseTraditional), Culture);
        public static string LocalEnglish => ResourceManager.GetString(nameof(LocalEnglish), Culture);
        public static string LocalFrench => ResourceManager.GetString(nameof(LocalFrench), Culture);
        public static string LocalGerman => ResourceManager.GetString(nameof(LocalGerman), Culture);
        public static string LocalJapanese => ResourceManager.GetString(nameof(LocalJapanese), Culture);
        public static string LocalKorean => ResourceManager.GetString(nameof(LocalKorean), Culture);
        public static string LocalPolish => ResourceManager.GetString(nameof(LocalPolish), Culture);
        public static string LocalPortuguese => ResourceManager.GetString(nameof(LocalPortuguese), Culture);
        public static string LocalRussian => ResourceManager.GetString(nameof(LocalRussian), Culture);
        public static string LocalSpanish => ResourceManager.GetString(nameof(LocalSpanish), Culture);
        public static string LoggedOut => ResourceManager.GetString(nameof(LoggedOut), Culture);
        public static string LostConnectionWithServer => ResourceManager.GetString(nameof(LostConnectionWithServer), Culture);
        public static string ManualResolution => ResourceManager.GetString(nameof(ManualResolution), Culture);
        public static string MessageWillBeLost => ResourceManager.GetString(nameof(MessageWillBeLost), Culture);
        public static string MultiHopDescription => ResourceManager.GetString(nameof(MultiHopDescription), Culture);
        public static string MultiHopServers => ResourceManager.GetString(nameof(MultiHopServers), Culture);
        public static string NearestLocation => ResourceManager.GetString(nameof(NearestLocation), Culture);
        public static string NewerVersionIsAvailable => ResourceManager.GetString(nameof(NewerVersionIsAvailable), Culture);
        public static string NewestVersionInstalled => ResourceManager.GetString(nameof(NewestVersionInstalled), Culture);
        public static string NewVersionAvailableWarningMessage => ResourceManager.GetString(nameof(NewVersionAvailableWarningMessage), Culture);
        public static string No => ResourceManager.GetString(nameof(No), Culture);
        public static string NorroNixRunningInTheBackground => ResourceManager.GetString(nameof(NorroNixRunningInTheBackground), Culture);
        public static string NorroNixServiceRunningInTheBackground => ResourceManager.GetString(nameof(NorroNixServiceRunningInTheBackground), Culture);
        public static string NoThanks => ResourceManager.GetString(nameof(NoThanks), Culture);
        public static string NotificationRedeemCodeSuccess => ResourceManager.GetString(nameof(NotificationRedeemCodeSuccess), Culture);
        public static string NotificationReferralLinkCopied => ResourceManager.GetString(nameof(NotificationReferralLinkCopied), Culture);
        public static string NotificationUserIdCopied => ResourceManager.GetString(nameof(NotificationUserIdCopied), Culture);
        public static string NotificationUserSignedIn => ResourceManager.GetString(nameof(NotificationUserSignedIn), Culture);
        public static string NotNow => ResourceManager.GetString(nameof(NotNow), Culture);
        public static string NotValidIpAddressDetectedDescription => ResourceManager.GetString(nameof(NotValidIpAddressDetectedDescription), Culture);
        public static string Ok => ResourceManager.GetString(nameof(Ok), Culture);
        public static string PremiumContentAheadDescription => ResourceManager.GetString(nameof(PremiumContentAheadDescription), Culture);
        public static string ProtectMyDevicesLinkError => ResourceManager.GetString(nameof(ProtectMyDevicesLinkError), Culture);
        public static string ProtectMyDevicesLinkSent => ResourceManager.GetString(nameof(ProtectMyDevicesLinkSent), Culture);
        public static string QuickConnectServerUnderMaintenanceHeading => ResourceManager.GetString(nameof(QuickConnectServerUnderMaintenanceHeading), Culture);
        public static string RasError => ResourceManager.GetString(nameof(RasError), Culture);
        public static string Reconnect => ResourceManager.GetString(nameof(Reconnect), Culture);
        public static string ReinstallTheApp => ResourceManager.GetString(nameof(ReinstallTheApp), Culture);
        public static string Remove => ResourceManager.GetString(nameof(Remove), Culture);
        public static string RemoveEmailDescription => ResourceManager.GetString(nameof(RemoveEmailDescription), Culture);
        public static string Resume => ResourceManager.GetString(nameof(Resume), Culture);
        public static string Retry => ResourceManager.GetString(nameof(Retry), Culture);
        public static string SafeSwap => ResourceManager.GetString(nameof(SafeSwap), Culture);
        public static string ServerUnderMaintenanceDescription => ResourceManager.GetString(nameof(ServerUnderMaintenanceDescription), Culture);
        public static string ServerUnderMaintenanceHeading => ResourceManager.GetString(nameof(ServerUnderMaintenanceHeading), Culture);
        public static string SessionTimedOutYouWereLoggedOut => ResourceManager.GetString(nameof(SessionTimedOutYouWereLoggedOut), Culture);
        public static string StartChatWithSupport => ResourceManager.GetString(nameof(StartChatWithSupport), Culture);
        public static string StartChatWithSupportUpgradeDescription => ResourceManager.GetString(nameof(StartChatWithSupportUpgradeDescription), Culture);
        public static string StayProtected => ResourceManager.GetString(nameof(StayProtected), Culture);
        public static string StopBlocking => ResourceManager.GetString(nameof(StopBlocking), Culture);
        public static string SwitchToWireGuard => ResourceManager.GetString(nameof(SwitchToWireGuard), Culture);
        public static string SwitchToWireGuardDescription => ResourceManager.GetString(nameof(SwitchToWireGuardDescription), Culture);
        public static string SwitchToWireGuardLowercase => ResourceManager.GetString(nameof(SwitchToWireGuardLowercase), Culture);
        public static string TidyingUp => ResourceManager.GetString(nameof(TidyingUp), Culture);
        public static string TimeSyncError => ResourceManager.GetString(nameof(TimeSyncError), Culture);
        public static string ToastVpnConnectedMessageEnd => ResourceManager.GetString(nameof(ToastVpnConnectedMessageEnd), Culture);
        public static string ToastVpnConnectedMessageIntro => ResourceManager.GetString(nameof(ToastVpnConnectedMessageIntro), Culture);
        public static string ToastVpnConnectedTitle => ResourceManager.GetString(nameof(ToastVpnConnectedTitle), Culture);
        public static string ToastVpnDisconnectedMessage => ResourceManager.GetString(nameof(ToastVpnDisconnectedMessage), Culture);
        public static string ToastVpnDisonnectedTitle => ResourceManager.GetString(nameof(ToastVpnDisonnectedTitle), Culture);
        public static string ToProceedWithAtlasPressContinue => ResourceManager.GetString(nameof(ToProceedWithAtlasPressContinue), Culture);
        public static string TrackerBlockerConfirmationDescription => ResourceManager.GetString(nameof(TrackerBlockerConfirmationDescription), Culture);
        public static string Troubleshoot => ResourceManager.GetString(nameof(Troubleshoot), Culture);
        public static string UnlockPrivacyProServers => ResourceManager.GetString(nameof(UnlockPrivacyProServers), Culture);
        public static string UnlockPrivacyProServersDescription => ResourceManager.GetString(nameof(UnlockPrivacyProServersDescription), Culture);
        public static string UnlockSafeSwapServers => ResourceManager.GetString(nameof(UnlockSafeSwapServers), Culture);
        public static string UnlockSafeSwapServersDescription => ResourceManager.GetString(nameof(UnlockSafeSwapServersDescription), Culture);
        public static string VerificationLinkSent => ResourceManager.GetString(nameof(VerificationLinkSent), Culture);
        public static string VersionNoLongerSupported => ResourceManager.GetString(nameof(VersionNoLongerSupported), Culture);
        public static string Video => ResourceManager.GetString(nameof(Video), Culture);
        public static string VpnWillBeDisconnected => ResourceManager.GetString(nameof(VpnWillBeDisconnected), Culture);
        public static string VpnWillBeTerminated => ResourceManager.GetString(nameof(VpnWillBeTerminated), Culture);
        public static string WantToAddMoreEmails => ResourceManager.GetString(nameof(WantToAddMoreEmails), Culture);
        public static string WantToSeeWhichDataWasLeaked => ResourceManager.GetString(nameof(WantToSeeWhichDataWasLeaked), Culture);
        public static string Yes => ResourceManager.GetString(nameof(Yes), Culture);
        public static string YouAlreadyHave => ResourceManager.GetString(nameof(YouAlreadyHave), Culture);
    }
}
