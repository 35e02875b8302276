/*
 * Contract for the settings view model. It combines toggles for kill switch, auto-connect,
 * start-on-launch, notifications, analytics, local network access and tracker blocking with
 * selections for language, appearance, protocol, API resolution and quick-connect and auto-connect
 * servers. It also covers update checking and a hostname with a validity flag. The implementation
 * must handle nine message types, including version installs, server and user-detail updates, VPN
 * connection and both tracker-blocking setting changes, so its state can change from outside the
 * view as well as through its commands.
 */
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Dto;
using NorroNix.Enums;
using NorroNix.ViewModels.Base;
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts
{
    /// <summary>
    /// Represents the contract for the settings view model
    /// </summary>
    public interface ISettingsViewModel : Base.IViewModel, INotifyPropertyChanged,
        IMessageHandler<NewestVersionInstalled>,
        IMessageHandler<AnalyticsAgreementTaken>,
        IMessageHandler<ServersUpdated>,
        IMessageHandler<UserDetailsChanged>,
        IMessageHandler<NavigateToProtocolsMessage>,
        IMessageHandler<AtlasShieldBlockingSettingChangedMessage>,
        IMessageHandler<NavigateToSettingsSecurityTabMessage>,
        IMessageHandler<VpnConnectedMessage>,
        IMessageHandler<AtlasShieldEnabledSettingChangedMessage>
    {
        ICommand AnalyticsApprovalChanged { get; }
        /// <summary>
        /// This is the only strongly typed command here: it is a RelayCommand whose parameter must
        /// be an ApiResolutionType, while the others are plain ICommand instances that take an
        /// untyped parameter.
        /// </summary>
        RelayCommand<ApiResolutionType> ApiResolutionTypeChangedCommand { get; }
        ICommand AppAppearanceSelectionChangedCommand { get; }
        ICommand AutoConnectGroupSelectionChangedCommand { get; }
        ICommand AutoConnectServersSelectionChangedCommand { get; }
        ICommand ChangeAtlasShieldEnabledCommand { get; }
        ICommand LocalNetworkAccessChangedCommand { get; }
        ICommand ChangeAutoConnectSettingCommand { get; }
        ICommand ChangeKillSwitchSettingCommand { get; }
        ICommand ChangeSettingTabCommand { get; }
        ICommand ChangeStartOnLaunchSettingCommand { get; }
        ICommand ChangeTaskBarNotificationCommand { get; }
        ICommand ChangeVpnProtocolTypeCommand { get; }
        ICommand CheckUpdateCommand { get; }
        /// <summary>
        /// Typed as a server group, in contrast to the ServerItemDto selections below, which hold
        /// single servers.
        /// </summary>
        CustomConnectionServerGroup CustomConnectionServer { get; set; }
        string Hostname { get; set; }
        bool IsAnalyticsApprovalGiven { get; set; }
        bool IsAtlasShieldBlockingEnabled { get; set; }
        bool IsAtlasShieldEnabled { get; set; }
        bool IsLocalNetworkAccessEnabled { get; set; }
        bool IsAutoConnectEnabled { get; set; }
        bool IsUserServiceExpired { get; set; }
        bool IsFreeUser { get; set; }
        bool IsAtlasShieldAvailable { get; set; }
        bool IsVpnConnected { get; set; }
        /// <summary>
        /// This is a separate settable flag, so a Hostname change does not update it through this
        /// contract.
        /// </summary>
        bool IsHostnameValid { get; set; }
        bool IsKillSwitchEnabled { get; set; }
        bool IsMinimizeEnabled { get; set; }
        bool IsNewerVersionAvailable { get; set; }
        bool IsRedeemAllowed { get; set; }
        bool IsStartOnLaunchEnabled { get; set; }
        bool IsTaskBarNotificationsEnabled { get; set; }
        bool IsUpdateEnabled { get; set; }
        bool GrayOut { get; set; }
        ICommand LanguageSelectionChangedCommand { get; }
        ICommand MinimizeToTrayChanged { get; }

        ICommand OpenAssistantCommand { get; }
        ICommand OpenKillSwitchDescriptionCommand { get; }
        ICommand OpenWireGuardInfoCommand { get; }
        /// <summary>
        /// The protocol selection is an enum value, so the view binds to one of the named
        /// VpnProtocolTypeEnum members.
        /// </summary>
        VpnProtocolTypeEnum ProtocolTypeEnum { get; set; }
        ICommand QuickConnectGroupSelectionChangedCommand { get; }
        ICommand QuickConnectServersSelectionChangedCommand { get; }
        ICommand SaveHostNameCommand { get; }
        /// <summary>
        /// This holds the currently selected settings tab. It is settable, so a handler such as the
        /// one for NavigateToSettingsSecurityTabMessage can switch the tab without the view.
        /// </summary>
        SelectedSetting SelectedSetting { get; set; }
        ApiResolutionType SelectedApiResolution { get; set; }
        AppAppearance SelectedAppAppearance { get; set; }
        ServerItemDto SelectedAutoConnectServer { get; set; }
        CustomConnectionServerGroup SelectedAutoConnectServerGroup { get; set; }
        Languages SelectedLanguage { get; set; }
        ServerItemDto SelectedQuickConnectServer { get; set; }
        CustomConnectionServerGroup SelectedQuickConnectServerGroup { get; set; }
        ICommand UpdateCommand { get; }
        /// <summary>
        /// This is plain settable text, not derived from anything on this contract.
        /// </summary>
        string VersionNumber { get; set; }
    }
}
