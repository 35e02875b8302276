/*
 * Keys for values stored through ICustomDataService, which takes a CustomDataName in GetAsync,
 * SaveAsync and DeleteAsync. Values are implicit from 0 in declaration order. Appending new keys
 * at the end keeps the existing numbers unchanged.
 */
namespace NorroNix.Domain.Enums
{
    public enum CustomDataName
    {
        ConnectionsCount,

        LastBlockedAt,

        BlockedUntil,

        LeftOffersCount,

        IsKillSwitchEnabled,

        InstallationId,

        VpnProtocolType,
        
        DataCapLimitRestored,

        IsTrackerBlockingEnabled,

        IsTaskBarNotificationsEnabled,

        IsAutoConnectEnabled,

        IsMinimizeEnabled,

        AutoConnectServerGroupType,

        QuickConnectServerGroupType,

        ReferralLink,

        Language,

        ApplicationAppearance,

        IsProductResearchConsentGiven,

        IsFeedbackContactConsentGiven,
        
        /// <summary>
        /// ApiResolution matches the ApiResolutionType setting by name, and ApiResolutionHostname
        /// is a separate key next to it.
        /// </summary>
        ApiResolution,

        ApiResolutionHostname,
        
        IsAtlasShieldEnabled,

        UserChoiceRemembered,

        LocalNetworkAccess,

        InstallationDate,

        TrackerStatsUrl
    }
}
