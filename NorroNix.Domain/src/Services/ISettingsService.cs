/*
 * Exposes each preference as a read-only property that is changed through a setter method, nearly
 * all of which are asynchronous. Custom servers are read per CustomConnectionServerType, and their
 * group is set per type. Some pairs do not share a name: IsMinimizeEnabled is changed by
 * SetMinimizeToTrayEnabled, and IsAutoConnectEnabled by SetAutoConnectEnabled.
 */
using System.Threading.Tasks;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Enums;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// The user's preferences, read once and written through to storage.
    /// </summary>
    public interface ISettingsService
    {
        string ApiResolutionHostname { get; }

        ApiResolutionType ApiResolutionType { get; }

        AppAppearance ApplicationAppearance { get; }

        CustomConnectionServerGroup AutoConnectServerGroupType { get; }

        bool IsAtlasShieldBlockingEnabled { get; }

        bool IsAtlasShieldEnabled { get; }

        bool IsAutoConnectEnabled { get; }

        bool IsKillSwitchEnabled { get; }

        bool IsLocalNetworkAccessEnabled { get; }

        bool IsMinimizeEnabled { get; }

        bool IsStartOnLaunchEnabled { get; }

        bool IsTaskBarNotificationsEnabled { get; }

        /// <summary>
        /// The in-tunnel tracker statistics address.
        /// </summary>
        string TrackerStatsUrl { get; }

        Languages Language { get; }

        CustomConnectionServerGroup QuickConnectServerGroupType { get; }

        VpnProtocolTypeEnum VpnProtocolType { get; }

        Task<Server> GetCustomServer(CustomConnectionServerType type);

        string GetWindowsDeviceId();

        bool IsDarkModeEnabled();

        Task SetApiResolutionHostname(string value);

        Task SetApiResolutionType(ApiResolutionType value);

        Task SetApplicationAppearance(AppAppearance value);

        Task SetAutoConnectEnabled(bool value);

        Task SetCustomServerGroup(CustomConnectionServerGroup groupType, CustomConnectionServerType serverType);

        Task SetIsAtlasShieldBlockingEnabled(bool value);

        Task SetIsAtlasShieldEnabled(bool value);

        Task SetIsKillSwitchEnabled(bool value);

        Task SetLanguage(Languages selectedLanguage);

        Task SetLocalNetworkAccessEnabled(bool value);

        Task SetMinimizeToTrayEnabled(bool value);

        /// <summary>
        /// The only setter that returns no Task, so callers cannot await it.
        /// </summary>
        void SetStartOnLaunchEnabled(bool value);

        Task SetTaskBarNotificationsEnabled(bool value);

        Task SetTrackerStatsUrl(string value);

        Task SetVpnProtocolType(VpnProtocolTypeEnum protocolType);

        /// <summary>
        /// Takes a whole Server, unlike SetCustomServerGroup, which takes only a group and a type.
        /// </summary>
        Task UpdateCustomServer(Server server);
    }
}
