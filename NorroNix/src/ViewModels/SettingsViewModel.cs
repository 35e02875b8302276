/*
 * Backs the settings screen. It reads current values from several services in LoadContentAsync and
 * sends each user edit back through a command. Loading writes the picker backing fields directly
 * and raises one refresh, while edits go through the setters, which run their command only when
 * the value really changed. The two server pickers share _servers, the full server list.
 * LoadServers filters that list by each picker's group and reselects the stored server. Message
 * bus subscriptions keep flags such as VPN state, shield state and user tier in step with the rest
 * of the app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using NorroNix.Domain.Constants;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.Dto;
using NorroNix.Enums;
using NorroNix.Services;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels;

/// <summary>
/// The settings page. Each control writes its value through the settings service (or the service
/// that owns it) as soon as it changes. Plain auto-properties notify through PropertyChanged.Fody;
/// the pickers' setters run their command themselves, since a ComboBox has no Command.
/// </summary>
public class SettingsViewModel : ViewModelBase, ISettingsViewModel
{
    private readonly IAppAppearanceService _appAppearanceService;
    private readonly IAppVersionProvider _appVersionProvider;
    private readonly IBrowserService _browserService;
    private readonly IConsentSettingsService _consentSettingsService;
    private readonly ILocalizationService _localizationService;
    private readonly IMessageBus _messageBus;
    private readonly IServerQueryService _serverQueryService;
    private readonly ISettingsService _settingsService;
    private readonly IUserDetailsQueryService _userDetailsQueryService;
    private readonly IVpnConnectionManager _vpnConnectionManager;

    /// <summary>
    /// Holds every server of every group. It starts empty so ServersOf and ChangeServer can
    /// enumerate it before loading, and it is replaced whole by LoadContentAsync and by each
    /// ServersUpdated message.
    /// </summary>
    private IList<Server> _servers = new List<Server>();
    private ApiResolutionType _selectedApiResolution;
    private AppAppearance _selectedAppAppearance;
    /// <summary>
    /// The picker backing fields are assigned directly by LoadContentAsync and LoadServers. Going
    /// through the setters would save the value just read and run its command again.
    /// </summary>
    private ServerItemDto _selectedAutoConnectServer;
    private CustomConnectionServerGroup _selectedAutoConnectServerGroup;
    private Languages _selectedLanguage;
    private ServerItemDto _selectedQuickConnectServer;
    private CustomConnectionServerGroup _selectedQuickConnectServerGroup;
    private string _hostname;
    private VpnProtocolTypeEnum _protocolTypeEnum;

    public SettingsViewModel(IMessageBus messageBus, ISettingsService settingsService,
        IConsentSettingsService consentSettingsService, ILocalizationService localizationService,
        IAppAppearanceService appAppearanceService, IBrowserService browserService,
        IServerQueryService serverQueryService, IUserDetailsQueryService userDetailsQueryService,
        IVpnConnectionManager vpnConnectionManager, IAppVersionProvider appVersionProvider,
        IAccountViewModel accountViewModel)
    {
        _messageBus = messageBus;
        _settingsService = settingsService;
        _consentSettingsService = consentSettingsService;
        _localizationService = localizationService;
        _appAppearanceService = appAppearanceService;
        _browserService = browserService;
        _serverQueryService = serverQueryService;
        _userDetailsQueryService = userDetailsQueryService;
        _vpnConnectionManager = vpnConnectionManager;
        _appVersionProvider = appVersionProvider;
        AccountViewModel = accountViewModel;

        // Most commands take no parameter and read the bound property when they run, so they must
        // execute after that property already holds the new value.
        AnalyticsApprovalChanged = new RelayCommand(async () => await _consentSettingsService.SetAnalyticsConsentGivenAsync(IsAnalyticsApprovalGiven));
        // Unlike the others, this command gets the new type as its parameter, passed in by the
        // SelectedApiResolution setter.
        ApiResolutionTypeChangedCommand = new RelayCommand<ApiResolutionType>(async type => await _settingsService.SetApiResolutionType(type));
        AppAppearanceSelectionChangedCommand = new RelayCommand(() => _appAppearanceService.SetApplicationAppearance(SelectedAppAppearance));
        AutoConnectGroupSelectionChangedCommand = new RelayCommand(async () => await ChangeServerGroup(CustomConnectionServerType.AutoConnect, SelectedAutoConnectServerGroup));
        AutoConnectServersSelectionChangedCommand = new RelayCommand(async () => await ChangeServer(CustomConnectionServerType.AutoConnect, SelectedAutoConnectServer));
        ChangeAtlasShieldEnabledCommand = new RelayCommand(async () => await _messageBus.HandleAsync(new ChangeAtlasShieldEnabledSettingCommand(IsAtlasShieldEnabled)));
        LocalNetworkAccessChangedCommand = new RelayCommand(async () => await _settingsService.SetLocalNetworkAccessEnabled(IsLocalNetworkAccessEnabled));
        ChangeAutoConnectSettingCommand = new RelayCommand(async () => await _settingsService.SetAutoConnectEnabled(IsAutoConnectEnabled));
        ChangeKillSwitchSettingCommand = new RelayCommand(async () => await ChangeKillSwitch());
        // Switching tabs only changes SelectedSetting and saves nothing.
        ChangeSettingTabCommand = new RelayCommand<SelectedSetting>(setting => SelectedSetting = setting);
        ChangeStartOnLaunchSettingCommand = new RelayCommand(() => _settingsService.SetStartOnLaunchEnabled(IsStartOnLaunchEnabled));
        ChangeTaskBarNotificationCommand = new RelayCommand(async () => await _settingsService.SetTaskBarNotificationsEnabled(IsTaskBarNotificationsEnabled));
        ChangeVpnProtocolTypeCommand = new RelayCommand(async () => await _settingsService.SetVpnProtocolType(ProtocolTypeEnum));
        CheckUpdateCommand = new RelayCommand(async () => await CheckUpdate());
        LanguageSelectionChangedCommand = new RelayCommand(async () => await _localizationService.ChangeApplicationLanguage(SelectedLanguage));
        MinimizeToTrayChanged = new RelayCommand(async () => await _settingsService.SetMinimizeToTrayEnabled(IsMinimizeEnabled));
        OpenAssistantCommand = new RelayCommand(async () => await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.AssistantViewModel)));
        OpenKillSwitchDescriptionCommand = new RelayCommand(() => _browserService.OpenBrowser(Urls.KillSwitchDescription));
        OpenWireGuardInfoCommand = new RelayCommand(() => _browserService.OpenBrowser(Urls.HelpUrl));
        QuickConnectGroupSelectionChangedCommand = new RelayCommand(async () => await ChangeServerGroup(CustomConnectionServerType.QuickConnect, SelectedQuickConnectServerGroup));
        QuickConnectServersSelectionChangedCommand = new RelayCommand(async () => await ChangeServer(CustomConnectionServerType.QuickConnect, SelectedQuickConnectServer));
        // The second delegate gates the save on IsHostnameValid. The Hostname setter recomputes
        // that flag and requeries this command.
        SaveHostNameCommand = new RelayCommand(async () => await _settingsService.SetApiResolutionHostname(Hostname), () => IsHostnameValid);
        UpdateCommand = new RelayCommand(async () => await _messageBus.HandleAsync(new InstallUpdate()));

        // Each Subscribe registers this instance for one message type. The matching HandleAsync
        // overload below receives it, and there is one handler for each of the nine types.
        _messageBus.Subscribe<NewestVersionInstalled>(this);
        _messageBus.Subscribe<AnalyticsAgreementTaken>(this);
        _messageBus.Subscribe<ServersUpdated>(this);
        _messageBus.Subscribe<UserDetailsChanged>(this);
        _messageBus.Subscribe<NavigateToProtocolsMessage>(this);
        _messageBus.Subscribe<AtlasShieldBlockingSettingChangedMessage>(this);
        _messageBus.Subscribe<NavigateToSettingsSecurityTabMessage>(this);
        _messageBus.Subscribe<VpnConnectedMessage>(this);
        _messageBus.Subscribe<AtlasShieldEnabledSettingChangedMessage>(this);
    }

    /// <summary>
    /// The account tab shows this view model.
    /// </summary>
    public IAccountViewModel AccountViewModel { get; }

    public ICommand AnalyticsApprovalChanged { get; }
    public RelayCommand<ApiResolutionType> ApiResolutionTypeChangedCommand { get; }
    public ICommand AppAppearanceSelectionChangedCommand { get; }
    public ICommand AutoConnectGroupSelectionChangedCommand { get; }
    public ICommand AutoConnectServersSelectionChangedCommand { get; }
    public IList<ServerItemDto> AutoConnectServers { get; set; }
    public ICommand ChangeAtlasShieldEnabledCommand { get; }
    public ICommand LocalNetworkAccessChangedCommand { get; }
    public ICommand ChangeAutoConnectSettingCommand { get; }
    public ICommand ChangeKillSwitchSettingCommand { get; }
    public ICommand ChangeSettingTabCommand { get; }
    public ICommand ChangeStartOnLaunchSettingCommand { get; }
    public ICommand ChangeTaskBarNotificationCommand { get; }
    public ICommand ChangeVpnProtocolTypeCommand { get; }
    public ICommand CheckUpdateCommand { get; }
    public CustomConnectionServerGroup CustomConnectionServer { get; set; }

    /// <summary>
    /// Only a well-formed host name can be saved.
    /// </summary>
    public string Hostname
    {
        get => _hostname;
        set
        {
            // The field is updated first, so the text is already stored when the validity flag and
            // the command's CanExecute are recomputed.
            Set(ref _hostname, value);
            // The hostname counts as valid only as a DNS name or an IP address. For example, "a.b"
            // gives Dns and is valid, while "a b" gives Unknown, and so does null or empty, so
            // neither is valid.
            IsHostnameValid = Uri.CheckHostName(value) is UriHostNameType.Dns or UriHostNameType.IPv4 or UriHostNameType.IPv6;
            ((RelayCommand)SaveHostNameCommand).RaiseCanExecuteChanged();
        }
    }

    public bool IsAnalyticsApprovalGiven { get; set; }
    public bool IsAtlasShieldBlockingEnabled { get; set; }
    public bool IsAtlasShieldEnabled { get; set; }
    public bool IsLocalNetworkAccessEnabled { get; set; }
    public bool IsAutoConnectEnabled { get; set; }
    public bool IsUserServiceExpired { get; set; }
    public bool IsFreeUser { get; set; }
    public bool IsAtlasShieldAvailable { get; set; }
    public bool IsVpnConnected { get; set; }
    public bool IsHostnameValid { get; set; }
    public bool IsKillSwitchEnabled { get; set; }
    public bool IsMinimizeEnabled { get; set; }
    public bool IsNewerVersionAvailable { get; set; }
    public bool IsRedeemAllowed { get; set; }
    public bool IsStartOnLaunchEnabled { get; set; }
    public bool IsTaskBarNotificationsEnabled { get; set; }

    /// <summary>
    /// False while a check for updates runs.
    /// </summary>
    public bool IsUpdateEnabled { get; set; } = true;

    public bool GrayOut { get; set; }
    public ICommand LanguageSelectionChangedCommand { get; }
    public ICommand MinimizeToTrayChanged { get; }
    public ICommand OpenAssistantCommand { get; }
    public ICommand OpenKillSwitchDescriptionCommand { get; }
    public ICommand OpenWireGuardInfoCommand { get; }
    public VpnProtocolTypeEnum ProtocolTypeEnum
    {
        get => _protocolTypeEnum;
        set
        {
            // Set returns false when the value is unchanged, so rebinding the current protocol
            // does not save it again.
            if (Set(ref _protocolTypeEnum, value)) ChangeVpnProtocolTypeCommand.Execute(null);
        }
    }

    public ICommand QuickConnectGroupSelectionChangedCommand { get; }
    public ICommand QuickConnectServersSelectionChangedCommand { get; }
    public IList<ServerItemDto> QuickConnectServers { get; set; }
    public ICommand SaveHostNameCommand { get; }
    public SelectedSetting SelectedSetting { get; set; }

    public ApiResolutionType SelectedApiResolution
    {
        get => _selectedApiResolution;
        set
        {
            // The new value is passed along as the command parameter instead of being read back
            // from the property.
            if (Set(ref _selectedApiResolution, value)) ApiResolutionTypeChangedCommand.Execute(value);
        }
    }

    public AppAppearance SelectedAppAppearance
    {
        get => _selectedAppAppearance;
        set
        {
            if (Set(ref _selectedAppAppearance, value)) AppAppearanceSelectionChangedCommand.Execute(null);
        }
    }

    public ServerItemDto SelectedAutoConnectServer
    {
        get => _selectedAutoConnectServer;
        set
        {
            // A null selection is kept in the field but not sent on, so ChangeServer always
            // receives an item to look up.
            if (Set(ref _selectedAutoConnectServer, value) && value != null) AutoConnectServersSelectionChangedCommand.Execute(null);
        }
    }

    public CustomConnectionServerGroup SelectedAutoConnectServerGroup
    {
        get => _selectedAutoConnectServerGroup;
        set
        {
            // A group change clears the stored server and rebuilds both lists through
            // ChangeServerGroup.
            if (Set(ref _selectedAutoConnectServerGroup, value)) AutoConnectGroupSelectionChangedCommand.Execute(null);
        }
    }

    public Languages SelectedLanguage
    {
        get => _selectedLanguage;
        set
        {
            if (Set(ref _selectedLanguage, value)) LanguageSelectionChangedCommand.Execute(null);
        }
    }

    public ServerItemDto SelectedQuickConnectServer
    {
        get => _selectedQuickConnectServer;
        set
        {
            if (Set(ref _selectedQuickConnectServer, value) && value != null) QuickConnectServersSelectionChangedCommand.Execute(null);
        }
    }

    public CustomConnectionServerGroup SelectedQuickConnectServerGroup
    {
        get => _selectedQuickConnectServerGroup;
        set
        {
            if (Set(ref _selectedQuickConnectServerGroup, value)) QuickConnectGroupSelectionChangedCommand.Execute(null);
        }
    }

    public ICommand UpdateCommand { get; }
    public string VersionNumber { get; set; }

    /// <summary>
    /// Hides the update prompt and shows a success notification in the window area.
    /// </summary>
    public async Task HandleAsync(NewestVersionInstalled message)
    {
        IsNewerVersionAvailable = false;
        await _messageBus.PublishAsync(new ShowNotificationMessage(NotificationArea.WindowArea)
        {
            IsSuccess = true,
            Message = Resources.Properties.Resources.NewestVersionInstalled
        });
    }

    public async Task HandleAsync(AnalyticsAgreementTaken message)
    {
        // Reads the consent back from the service instead of taking a value from the message.
        IsAnalyticsApprovalGiven = await _consentSettingsService.GetAnalyticsConsentGivenAsync();
    }

    public async Task HandleAsync(ServersUpdated message)
    {
        // Replaces the whole list, then rebuilds both pickers. A stored server missing from the
        // new list leaves its picker with no selection.
        _servers = message.Servers;
        await LoadServers();
    }

    public Task HandleAsync(UserDetailsChanged message)
    {
        SetUserDetails(message.UserDetails);
        return Task.CompletedTask;
    }

    public Task HandleAsync(NavigateToProtocolsMessage message)
    {
        SelectedSetting = SelectedSetting.Protocols;
        return Task.CompletedTask;
    }

    public Task HandleAsync(AtlasShieldBlockingSettingChangedMessage message)
    {
        IsAtlasShieldBlockingEnabled = message.IsBlockingEnabled;
        return Task.CompletedTask;
    }

    public Task HandleAsync(NavigateToSettingsSecurityTabMessage message)
    {
        SelectedSetting = SelectedSetting.Security;
        return Task.CompletedTask;
    }

    public Task HandleAsync(VpnConnectedMessage message)
    {
        // Only LoadContentAsync, which asks the connection manager again, can set this back to
        // false here.
        IsVpnConnected = true;
        return Task.CompletedTask;
    }

    public Task HandleAsync(AtlasShieldEnabledSettingChangedMessage message)
    {
        IsAtlasShieldEnabled = message.IsShieldEnabled;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Reads every setting again. The picker fields are set directly, so loading runs none of
    /// their commands; one notification then refreshes all bindings.
    /// </summary>
    public override async Task<bool> LoadContentAsync()
    {
        await AccountViewModel.Initialize();
        IsKillSwitchEnabled = _settingsService.IsKillSwitchEnabled;
        IsLocalNetworkAccessEnabled = _settingsService.IsLocalNetworkAccessEnabled;
        IsAutoConnectEnabled = _settingsService.IsAutoConnectEnabled;
        IsStartOnLaunchEnabled = _settingsService.IsStartOnLaunchEnabled;
        IsMinimizeEnabled = _settingsService.IsMinimizeEnabled;
        IsTaskBarNotificationsEnabled = _settingsService.IsTaskBarNotificationsEnabled;
        IsAtlasShieldEnabled = _settingsService.IsAtlasShieldEnabled;
        IsAtlasShieldBlockingEnabled = _settingsService.IsAtlasShieldBlockingEnabled;
        // Writing the field skips the setter, so loading does not call SetVpnProtocolType with the
        // value it just read.
        _protocolTypeEnum = _settingsService.VpnProtocolType;
        IsAnalyticsApprovalGiven = await _consentSettingsService.GetAnalyticsConsentGivenAsync();
        IsVpnConnected = _vpnConnectionManager.CheckForActiveConnection();
        IsUserServiceExpired = await _userDetailsQueryService.IsUserServiceExpired();
        VersionNumber = _appVersionProvider.AppVersionString;
        // Writing _hostname directly skips the setter's validity check, so the flag is set from
        // the stored value on the next line.
        _hostname = _settingsService.ApiResolutionHostname;
        IsHostnameValid = !string.IsNullOrEmpty(_hostname);
        _selectedApiResolution = _settingsService.ApiResolutionType;
        _selectedAppAppearance = _settingsService.ApplicationAppearance;
        _selectedLanguage = _settingsService.Language;
        // Both group fields must be set before LoadServers runs, because it filters the server
        // list by them.
        _selectedQuickConnectServerGroup = _settingsService.QuickConnectServerGroupType;
        _selectedAutoConnectServerGroup = _settingsService.AutoConnectServerGroupType;
        SetUserDetails(await _userDetailsQueryService.GetUserDetailsAsync());
        // A null result becomes an empty list, so later LINQ over _servers never meets null.
        _servers = await _serverQueryService.GetServersAsync() ?? new List<Server>();
        await LoadServers();
        // An empty property name tells INotifyPropertyChanged listeners that every property
        // changed. This is needed because many values above were written to fields without
        // notification.
        RaisePropertyChanged(string.Empty);
        return true;
    }

    private async Task ChangeKillSwitch()
    {
        // The service announces KillSwitchSettingChanged; local network access reads false while
        // the kill switch is on.
        await _settingsService.SetIsKillSwitchEnabled(IsKillSwitchEnabled);
        // The setting is read back after the write instead of being set to false here, so the
        // toggle shows whatever the service now reports.
        IsLocalNetworkAccessEnabled = _settingsService.IsLocalNetworkAccessEnabled;
    }

    private async Task ChangeServer(CustomConnectionServerType type, ServerItemDto item)
    {
        // The match uses both Id and group type, because one server Id can appear once per group.
        // If nothing matches, nothing is saved.
        var server = _servers.FirstOrDefault(s => s.Id == item.Id && s.Type == item.GroupType);
        if (server == null)
        {
            return;
        }

        // The Server object inside _servers is tagged with the picker kind in place before it is
        // saved.
        server.ConnectionServerType = type;
        await _settingsService.UpdateCustomServer(server);
    }

    /// <summary>
    /// A new group clears the stored server of that kind (an empty server has Id 0, which connects
    /// without a chosen server) and lists the group's servers to choose from.
    /// </summary>
    private async Task ChangeServerGroup(CustomConnectionServerType type, CustomConnectionServerGroup group)
    {
        // The order matters. The group is saved first, then the stored server of this kind is
        // reset to an empty Server. LoadServers then lists the new group, and StoredServer finds
        // no server with Id 0, so the picker ends up with no selection.
        await _settingsService.SetCustomServerGroup(group, type);
        await _settingsService.UpdateCustomServer(new Server { ConnectionServerType = type });
        await LoadServers();
    }

    private async Task CheckUpdate()
    {
        // The button stays disabled while the CheckForUpdate command is handled, and is enabled
        // again once handling completes.
        IsUpdateEnabled = false;
        await _messageBus.HandleAsync(new CheckForUpdate(true));
        IsUpdateEnabled = true;
    }

    /// <summary>
    /// Lists the servers of each picker's group and selects the stored ones. The lists are
    /// replaced, not changed, so a server update from another thread reaches the view safely.
    /// </summary>
    private async Task LoadServers()
    {
        QuickConnectServers = ServersOf(_selectedQuickConnectServerGroup);
        AutoConnectServers = ServersOf(_selectedAutoConnectServerGroup);
        _selectedQuickConnectServer = await StoredServer(QuickConnectServers, CustomConnectionServerType.QuickConnect);
        _selectedAutoConnectServer = await StoredServer(AutoConnectServers, CustomConnectionServerType.AutoConnect);
        RaisePropertyChanged(nameof(SelectedQuickConnectServer));
        RaisePropertyChanged(nameof(SelectedAutoConnectServer));
    }

    private IList<ServerItemDto> ServersOf(CustomConnectionServerGroup group)
    {
        // For example, All lists the Premium servers and SafeSwap lists the SafeSwap ones. Any
        // other group maps to Unknown.
        var groupType = group switch
        {
            CustomConnectionServerGroup.All => GroupType.Premium,
            CustomConnectionServerGroup.SafeSwap => GroupType.SafeSwap,
            CustomConnectionServerGroup.MultiHop => GroupType.MultiHop,
            // Fastest, nearest and streaming need no server: quick connect takes the plain connect.
            _ => GroupType.Unknown
        };
        // The result is sorted by name and built as a new list each call, so the pickers get a
        // fresh list every time.
        return _servers.Where(s => s.Type == groupType).OrderBy(s => s.Name)
            .Select(s => new ServerItemDto { Id = s.Id, GroupType = s.Type, ServerName = s.Name }).ToList();
    }

    private async Task<ServerItemDto> StoredServer(IList<ServerItemDto> servers, CustomConnectionServerType type)
    {
        var stored = await _settingsService.GetCustomServer(type);
        // Returns null when the stored server is not in the given list, for example after a group
        // change reset it to Id 0.
        return servers.FirstOrDefault(s => s.Id == stored.Id && s.GroupType == stored.Type);
    }

    private void SetUserDetails(UserDetailsDto userDetails)
    {
        // Null details leave the previous flags as they were.
        if (userDetails == null)
        {
            return;
        }

        IsFreeUser = userDetails.GroupType == UserGroupType.Free;
        IsAtlasShieldAvailable = userDetails.IsAtlasShieldAvailable;
        // Redeeming is allowed only when the user has a non-empty Guid.
        IsRedeemAllowed = !string.IsNullOrEmpty(userDetails.Guid);
    }
}
