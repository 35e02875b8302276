/*
 * Home-screen view model base that keeps the VPN connection state, the active server and the
 * per-region server lists in step with messages from a message bus and with user commands.
 * Commands and bus handlers funnel into a few private paths: ConnectVpn checks expiry and
 * eligibility and then sends a cancellable ConnectVpn command, DisconnectVpnAsync tears the tunnel
 * down, and CancelConnectionAsync aborts an attempt in progress. Shared fields such as
 * _isConnecting, _selectedServerGroupType, _isReconnectNeeded and _cts carry state from a connect
 * request to the later connected, pause, resume and network-change handlers. Server records are
 * turned into ServerItemDto items grouped by country, and list edits go through the dispatcher.
 * Subclasses supply premium status, server loading, searching and some dialogs, and a one-shot
 * timer re-runs LoadContentAsync every 15 minutes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using NorroNix.Dispatcher;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Dto.RemoteConfig;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Messaging.Messages.DataCap;
using NorroNix.Domain.Messaging.Messages.UserFeedback;
using NorroNix.Domain.Services;
using NorroNix.Dto;
using NorroNix.Enums;
using NorroNix.Resources.Properties;
using NorroNix.Services;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.Logging;

namespace NorroNix.ViewModels;

public abstract class HomeViewModelBase : ViewModelBase,
    IBaseHomeViewModel,
    IMessageHandler<VpnConnectedMessage>,
    IMessageHandler<VpnDisconnectedMessage>,
    IMessageHandler<CantConnectVpn>,
    IMessageHandler<ConnectionBlocked>,
    IMessageHandler<ServersUpdated>,
    IMessageHandler<FirstConnectMessage>,
    IMessageHandler<VpnConnectingMessage>,
    IMessageHandler<UsedDataMessage>,
    IMessageHandler<ConnectCustomServer>,
    IMessageHandler<ConnectDisconnectVpn>,
    IMessageHandler<DataCapLimitMessage>,
    IMessageHandler<ShowBannerMessage>,
    IMessageHandler<PauseVpnConnectionMessage>,
    IMessageHandler<ResumeVpnConnectionMessage>,
    IMessageHandler<FeedbackEnteredMessage>,
    IMessageHandler<DisconnectVpnMessage>,
    IMessageHandler<BestConnectionInfoReceivedMessage>,
    IMessageHandler<NetworkStatusChangedMessage>,
    IMessageHandler<AutoConnectMessage>,
    IMessageHandler<CancelConnectionMessage>,
    IMessageHandler<NonRfcIpRangeMessage>,
    IMessageHandler<ShowRemoteConfigInfoMessage>
{
    private readonly IActiveTimeUpdateService _activeTimeUpdateService;
    private readonly IAnalyticsService _analyticsService;
    private readonly IBrowserService _browserService;
    private readonly IDataCapService _dataCapService;
    private readonly IDispatcher _dispatcher;
    private readonly ILogger<HomeViewModelBase> _logger;
    private readonly IMessageBus _messageBus;
    private readonly IPauseTimerService _pauseTimerService;
    private readonly IPreviousConnectionsService _previousConnectionsService;
    private readonly IRemoteConfigurationService _remoteConfigurationService;
    private readonly ISettingsService _settingsService;
    private readonly System.Timers.Timer _timer;
    private readonly IUserDetailsQueryService _userDetailsQueryService;
    /// <summary>
    /// Fallback data cap, used by the DataCapLimitMessage handler whenever the message carries a
    /// limit of 0.
    /// </summary>
    private readonly double _fixedDataCapLimit = 5000;

    /// <summary>
    /// Token source of the latest connect attempt, created fresh in ConnectVpn and passed along
    /// with the ConnectVpn command; CancelConnectionAsync cancels it. It stays null until the first
    /// connect attempt.
    /// </summary>
    private CancellationTokenSource _cts;

    /// <summary>
    /// Limit that SetDataUsage subtracts used data from. LoadContentAsync sets it from remote
    /// configuration for non-premium users, and DataCapLimitMessage may replace it later.
    /// </summary>
    private double _dataCapLimit;

    /// <summary>
    /// True while a connect attempt is in flight. It drives the CanExecute of ConnectServer and
    /// makes ConnectDisconnectVpnAsync cancel instead of connect. Only SetIsConnectingStateAsync
    /// changes it.
    /// </summary>
    private bool _isConnecting;

    /// <summary>
    /// Re-entry guard for DisconnectVpnAsync, so overlapping disconnect requests send a single
    /// DisconnectVpn command.
    /// </summary>
    private bool _isDisconnecting;

    /// <summary>
    /// Armed by VpnConnectedMessage and by network loss while connected, and cleared by every
    /// DisconnectVpnAsync. A VPN drop reported only through VpnDisconnectedMessage leaves it armed,
    /// so the next network return reconnects the last server.
    /// </summary>
    private bool _isReconnectNeeded;

    private string _quickConnectSearchText;

    /// <summary>
    /// Flat snapshot of all country entries built by CreateSearchContinentList. FindServers reads
    /// only this snapshot, so countries added to the region lists later are not searched until it
    /// is rebuilt.
    /// </summary>
    private List<CountryItemDto> _searchContinentList;

    private string _searchText;

    /// <summary>
    /// Group type of the server being connected. The VpnConnectedMessage handler needs it to pick
    /// the right entry when the same id exists under several groups.
    /// </summary>
    private GroupType _selectedServerGroupType;

    /// <summary>
    /// Design-time constructor. It leaves every service field and most commands null, never
    /// subscribes and never starts the timer, so it only fills display properties and sample lists.
    /// </summary>
    protected HomeViewModelBase()
    {
        SelectedServerListTab = SelectedServerListTab.All;
        ActiveBanner = DiscountBanner.BlackFriday;
        IsUserServiceExpired = true;
        MainButtonState = ButtonState.Connected;
        ShowCustomInfoBanner = true;
        SetupDesignTimeServerData();
    }

    protected HomeViewModelBase(IMessageBus messageBus,
        IDispatcher dispatcher,
        IAnalyticsService analyticsService,
        ISettingsService settingsService,
        IServerListChecker serverListChecker,
        ILogger<HomeViewModelBase> logger,
        IPreviousConnectionsService previousConnectionsService,
        IDataCapService dataCapService,
        IUserDetailsQueryService userDetailsQueryService,
        IActiveTimeUpdateService activeTimeUpdateService,
        IRemoteConfigurationService remoteConfigurationService,
        IPauseTimerService pauseTimerService,
        IBrowserService browserService)
    {
        _messageBus = messageBus;
        _dispatcher = dispatcher;
        _analyticsService = analyticsService;
        _settingsService = settingsService;
        _logger = logger;
        _previousConnectionsService = previousConnectionsService;
        _dataCapService = dataCapService;
        _userDetailsQueryService = userDetailsQueryService;
        _activeTimeUpdateService = activeTimeUpdateService;
        _remoteConfigurationService = remoteConfigurationService;
        _pauseTimerService = pauseTimerService;
        _browserService = browserService;

        // The connect runs on the thread pool and is not awaited. CanConnectVpnServer disables the
        // command while _isConnecting is true.
        ConnectServer = new RelayCommand<ServerItemDto>(param => { Task.Run(() => ConnectVpnServerAsync(param)); },
            CanConnectVpnServer);
        ConnectBestServer = new RelayCommand(() =>
        {
            Task.Run(ConnectDisconnectVpnAsync);
            // Unknown makes the later connected-server lookup match by id alone.
            _selectedServerGroupType = GroupType.Unknown;
        });
        PauseConnectionCommand = new RelayCommand(async void () => await PauseCurrentConnection());
        ResumeConnectionCommand = new RelayCommand(async void () => await ResumeCurrentConnection());
        CloseFeedbackLabelCommand = new RelayCommand(async void () => await CloseFeedbackLabel());
        ChangeServerGroupTabCommand =
            new RelayCommand<SelectedServerListTab>(async void (param) => await ChangeServerGroupTab(param));
        ShowStreamingInformationDialogCommand = new RelayCommand(async void () => await ShowStreamingInformationDialog());
        ShowMultiHopInformationDialogCommand = new RelayCommand(async void () => await ShowMultiHopInformationDialog());
        ShowSafeSwapInformationDialogCommand = new RelayCommand(async void () => await ShowSafeSwapInformationDialog());
        SelectedServerListTab = SelectedServerListTab.All;
        CloseBannerCommand = new RelayCommand(CloseBanner);
        DisconnectVpnCommand = new RelayCommand(async void () => await DisconnectVpn());
        OpenUpgradeDialogCommand = new RelayCommand(async void () => await OpenUpgradeDialog());
        CustomBannerCommand = new RelayCommand(OpenBrowser);

        // One-shot timer: 15 × 60000 = 900000 ms, which is 15 minutes. Because AutoReset is false,
        // TimerElapsed restarts it after each refresh, so refreshes never overlap.
        _timer = new System.Timers.Timer
        {
            AutoReset = false,
            Interval = 15 * 60000
        };
        _timer.Elapsed += TimerElapsed;
        _timer.Start();

        // Subscribing in the constructor means every instance built this way receives bus messages
        // until Unsubscribe is called.
        Subscribe();
    }

    public DiscountBanner ActiveBanner
    {
        get;
        set => Set(ref field, value);
    }

    public ServerItemDto ActiveServer
    {
        get;
        set => Set(ref field, value);
    }

    public ObservableCollection<ServerItemDto> AllServersQuickSearchResult
    {
        get;
        set => Set(ref field, value);
    } = new();

    public ObservableCollection<ServerItemDto> AllServersSearchResult
    {
        get;
        set => Set(ref field, value);
    } = new();

    public RelayCommand<SelectedServerListTab> ChangeServerGroupTabCommand
    {
        get;
        set => Set(ref field, value);
    }

    public RelayCommand CloseBannerCommand
    {
        get;
        protected set => Set(ref field, value);
    }

    public RelayCommand CloseFeedbackLabelCommand
    {
        get;
    }

    public RelayCommand ConnectBestServer
    {
        get;
    }

    public RelayCommand<ServerItemDto> ConnectServer
    {
        get;
    }

    public RelayCommand CustomBannerCommand
    {
        get;
        set => Set(ref field, value);
    }

    public string CustomBannerMessage
    {
        get;
        set => Set(ref field, value);
    }

    public ObservableCollection<CountryItemDto> AfricaServerList { get; } = new();

    public ObservableCollection<CountryItemDto> AntarcticaServerList { get; } = new();

    public ObservableCollection<CountryItemDto> AsiaServerList { get; } = new();

    public double DataCapRemainingBalance
    {
        get;
        set => Set(ref field, value);
    }

    public RelayCommand DataCapUpgradeCommand
    {
        get;
        protected set => Set(ref field, value);
    }

    public ObservableCollection<CountryItemDto> EuropeServerList { get; } = new();

    public RelayCommand DisconnectVpnCommand
    {
        get;
    }

    public bool IsInternetUnreachable
    {
        get;
        set => Set(ref field, value);
    }

    public abstract bool IsPremium
    {
        get;
    }

    public bool IsQuickConnectSearchResultEmpty
    {
        get;
        set => Set(ref field, value);
    }

    public bool IsSearchResultEmpty
    {
        get;
        set => Set(ref field, value);
    }

    public bool IsUserServiceExpired
    {
        get;
        set => Set(ref field, value);
    }

    public bool IsVpnConnected
    {
        get;
        set => Set(ref field, value);
    }

    public ButtonState MainButtonState
    {
        get;
        set => Set(ref field, value);
    }

    public ObservableCollection<CountryItemDto> MultiHopServerList { get; } = new();

    public ObservableCollection<ServerItemDto> MultiHopServersQuickSearchResult
    {
        get;
        set => Set(ref field, value);
    } = new();

    public ObservableCollection<ServerItemDto> MultiHopServersSearchResult
    {
        get;
        set => Set(ref field, value);
    } = new();

    public ObservableCollection<CountryItemDto> NorthAmericaServerList { get; } = new();

    public RelayCommand OpenUpgradeDialogCommand
    {
        get;
    }

    public ObservableCollection<CountryItemDto> OceaniaServerList { get; } = new();

    public RelayCommand PauseConnectionCommand
    {
        get;
        set => Set(ref field, value);
    }

    public bool PressToConnect
    {
        get;
        set => Set(ref field, value);
    }

    /// <summary>
    /// An unchanged value returns early, so a repeated set does not rerun the search. The search
    /// task is not awaited, so the setter returns before the results are filled.
    /// </summary>
    public string QuickConnectSearchText
    {
        get => _quickConnectSearchText;
        set
        {
            if (_quickConnectSearchText == value)
            {
                return;
            }

            Set(ref _quickConnectSearchText, value);
            SearchQuickConnectServers(value);
        }
    }

    public ObservableCollection<ServerItemDto> RecentConnectionsServerList
    {
        get;
        set => Set(ref field, value);
    } = new();

    public RelayCommand ResumeConnectionCommand
    {
        get;
        set => Set(ref field, value);
    }

    public ObservableCollection<ServerItemDto> SafeSwapServersQuickSearchResult
    {
        get;
        set => Set(ref field, value);
    } = new();

    public ObservableCollection<ServerItemDto> SafeSwapServersSearchResult
    {
        get;
        set => Set(ref field, value);
    } = new();

    public ObservableCollection<CountryItemDto> SafeSwapServerList { get; } = new();

    /// <summary>
    /// Same pattern as QuickConnectSearchText: equal values are ignored, and SearchServers starts
    /// without being awaited.
    /// </summary>
    public string SearchText
    {
        get => _searchText;
        set
        {
            if (_searchText == value)
            {
                return;
            }

            Set(ref _searchText, value);
            SearchServers(value);
        }
    }

    public SelectedServerListTab SelectedServerListTab
    {
        get;
        set => Set(ref field, value);
    }

    public bool ShowCustomInfoBanner
    {
        get;
        set => Set(ref field, value);
    }

    public bool ShowFeedbackTooltip
    {
        get;
        set => Set(ref field, value);
    }

    public RelayCommand ShowMultiHopInformationDialogCommand
    {
        get;
        set => Set(ref field, value);
    }

    public RelayCommand ShowSafeSwapInformationDialogCommand
    {
        get;
        set => Set(ref field, value);
    }

    public RelayCommand ShowStreamingInformationDialogCommand
    {
        get;
        set => Set(ref field, value);
    }

    public RelayCommand SpecialDealButtonCommand
    {
        get;
        protected set => Set(ref field, value);
    }

    public ObservableCollection<ServerItemDto> StreamingServersQuickSearchResult
    {
        get;
        set => Set(ref field, value);
    } = new();

    public ObservableCollection<ServerItemDto> StreamingServersSearchResult
    {
        get;
        set => Set(ref field, value);
    } = new();

    public ObservableCollection<CountryItemDto> SouthAmericaServerList { get; } = new();

    public ObservableCollection<CountryItemDto> StreamingServerList { get; } = new();

    public GroupType Type
    {
        get;
        set => Set(ref field, value);
    }

    public RelayCommand UpgradeCommand
    {
        get;
        protected set => Set(ref field, value);
    }

    public double UsedData
    {
        get;
        set => Set(ref field, value);
    }

    protected IList<Server> Servers
    {
        get;
        set => Set(ref field, value);
    }

    /// <summary>
    /// Order matters here. Connecting is cleared first, then the stored recent server and the
    /// active server are resolved with _selectedServerGroupType, and only then does the active-time
    /// timer start and the status get published with ActiveServer's name. Finally the recent list
    /// is rebuilt.
    /// </summary>
    public async Task HandleAsync(VpnConnectedMessage message)
    {
        _isReconnectNeeded = true;
        await SetIsConnectingStateAsync(false);
        await UpdatePreviousConnectionServer(message.ConnectionInfo.ServerId, _selectedServerGroupType);
        await SetActiveServerAsync(message.ConnectionInfo.ServerId, _selectedServerGroupType, ButtonState.Connected);
        IsVpnConnected = true;
        MainButtonState = ButtonState.Connected;
        _activeTimeUpdateService.StartServerActiveTimer(ActiveServer);
        await _messageBus.PublishAsync(new VpnStatusChangedMessage(VpnStatus.Connected) { ServerName = ActiveServer.ServerCountryCodeName });
        await SetRecentConnectionServers();
    }

    /// <summary>
    /// A paused server is left untouched, because the pause handler marks it Connected and paused
    /// before disconnecting. That keeps ActiveServer alive so a later resume can use it. Otherwise
    /// a connected active server is marked Disconnected, which also clears ActiveServer.
    /// </summary>
    public async Task HandleAsync(VpnDisconnectedMessage message)
    {
        _activeTimeUpdateService.StopServerActiveTimer();
        IsVpnConnected = false;
        if (MainButtonState == ButtonState.Connected)
        {
            MainButtonState = ButtonState.Disconnected;
        }

        if (ActiveServer is { IsPaused: false, ConnectionState: ButtonState.Connected })
        {
            await UpdateServerStatus(ActiveServer, ButtonState.Disconnected, false);
        }

        await _messageBus.PublishAsync(new VpnStatusChangedMessage(VpnStatus.Disconnected));
    }

    public Task HandleAsync(ConnectionBlocked message)
    {
        return CancelConnectionAsync();
    }

    /// <summary>
    /// When the reason is an empty server list, servers are loaded again before the attempt is
    /// cancelled. Passing false leaves any established tunnel in place.
    /// </summary>
    public async Task HandleAsync(CantConnectVpn message)
    {
        if (message.Reason == CantConnectReason.ServersListIsEmpty)
        {
            await LoadServersAsync();
        }

        await CancelConnectionAsync(false);
    }

    public async Task HandleAsync(UserShouldUpgradeAccount message)
    {
        await SetIsConnectingStateAsync(false);
    }

    /// <summary>
    /// A null or empty list is ignored, so the current Servers and region lists stay as they are.
    /// </summary>
    public async Task HandleAsync(ServersUpdated message)
    {
        if (message.Servers?.Any() == true)
        {
            Servers = message.Servers;
            await ReloadServersAsync(message.Servers);
        }
    }

    public Task HandleAsync(FirstConnectMessage message)
    {
        PressToConnect = message.ShowMessage;
        return Task.CompletedTask;
    }

    public Task HandleAsync(VpnConnectingMessage message)
    {
        MainButtonState = ButtonState.Spinning;
        return Task.CompletedTask;
    }

    public Task HandleAsync(UsedDataMessage message)
    {
        SetDataUsage(message.UsedData);
        return Task.CompletedTask;
    }

    public async Task HandleAsync(ConnectCustomServer message)
    {
        if (IsInternetUnreachable)
        {
            return;
        }

        await ConnectVpn(message.Server);
    }

    public async Task HandleAsync(ConnectDisconnectVpn message)
    {
        await ConnectDisconnectVpnAsync();
    }

    /// <summary>
    /// A limit of 0 means none was given, so the fixed value applies. For example, 0 becomes 5000,
    /// while 3000 stays 3000. Used data is then re-read so the remaining balance reflects the new
    /// limit.
    /// </summary>
    public async Task HandleAsync(DataCapLimitMessage message)
    {
        _dataCapLimit = message.DataCapLimit == 0 ? _fixedDataCapLimit : message.DataCapLimit;
        var usedData = await _dataCapService.GetUsedDataAsync();
        SetDataUsage(usedData);
    }

    public Task HandleAsync(ShowBannerMessage message)
    {
        ActiveBanner = message.ActiveBanner;
        return Task.CompletedTask;
    }

    public async Task HandleAsync(CancelConnectionMessage message)
    {
        await CancelConnectionAsync();
    }

    /// <summary>
    /// The pause timer starts first. The active server is then marked Connected and paused before
    /// DisconnectVpnAsync runs, so neither SetIsConnectingStateAsync(false) nor the disconnected
    /// handler clears ActiveServer, which the resume path needs.
    /// </summary>
    public async Task HandleAsync(PauseVpnConnectionMessage message)
    {
        await _pauseTimerService.Start(message.PauseSeconds);
        _activeTimeUpdateService.StartPauseActiveTimer(message.PauseSeconds);
        await UpdateServerStatus(ActiveServer, ButtonState.Connected, true);
        await DisconnectVpnAsync();
    }

    public async Task HandleAsync(ResumeVpnConnectionMessage message)
    {
        await ResumeVpnConnection();
    }

    public Task HandleAsync(FeedbackEnteredMessage message)
    {
        ShowFeedbackTooltip = message.ShowFeedbackTooltip;
        return Task.CompletedTask;
    }

    public async Task HandleAsync(DisconnectVpnMessage message)
    {
        await DisconnectVpnAsync();
    }

    public async Task HandleAsync(BestConnectionInfoReceivedMessage message)
    {
        await SetActiveServerAsync(message.ServerId, GroupType.Unknown, ButtonState.Spinning);
    }

    /// <summary>
    /// Repeated reports of the same reachability state are ignored. Only a change triggers the
    /// disconnect or reconnect logic below.
    /// </summary>
    public async Task HandleAsync(NetworkStatusChangedMessage message)
    {
        if (IsInternetUnreachable == message.IsInternetUnreachable)
        {
            return;
        }

        IsInternetUnreachable = message.IsInternetUnreachable;

        switch (IsInternetUnreachable)
        {
            // DisconnectVpnAsync clears _isReconnectNeeded, so the flag is armed again only after
            // the disconnect returns.
            case true when IsVpnConnected:
                await DisconnectVpnAsync();
                _isReconnectNeeded = true;
                break;
            // Reconnects to the last stored server only when armed and no pause is running. A
            // paused connection stays paused when the network returns.
            case false when _isReconnectNeeded && !IsServerPaused():
                var previousServer = ToServerItemDto(await _previousConnectionsService.GetLastConnectedServerAsync());
                await ConnectVpnServerAsync(previousServer);
                _isReconnectNeeded = false;
                break;
        }
    }

    /// <summary>
    /// Offline requests are dropped. A server explicitly marked unavailable gets the maintenance
    /// dialog, which offers a plain connect instead. A null server goes straight to ConnectVpn,
    /// which takes its no-server path.
    /// </summary>
    public async Task HandleAsync(AutoConnectMessage message)
    {
        if (IsInternetUnreachable)
        {
            return;
        }

        if (message.Server is { IsAvailable: false })
        {
            await ShowAutoConnectServerUnderMaintenanceDialog();
        }
        else
        {
            await ConnectVpn(message.Server);
        }
    }

    /// <summary>
    /// Asks the user about the network. Cancel aborts the attempt without tearing down an existing
    /// tunnel.
    /// </summary>
    public async Task HandleAsync(NonRfcIpRangeMessage message)
    {
        await _messageBus.PublishAsync(new InfoDialogMessage
        {
            Title = Resources.Properties.Resources.DoYouTrustThisNetwork,
            Message = Resources.Properties.Resources.NotValidIpAddressDetectedDescription,
            PrimaryButtonContent = Resources.Properties.Resources.Connect,
            SecondaryButtonCallback = async () => await CancelConnectionAsync(false),
            SecondaryButtonContent = Resources.Properties.Resources.Cancel,
            ChoiceToRememberType = ChoiceToRememberType.NonRfcIpRangeDetected
        });
    }

    /// <summary>
    /// Banner visibility follows the notification period, and the text differs between premium and
    /// free users.
    /// </summary>
    public Task HandleAsync(ShowRemoteConfigInfoMessage message)
    {
        ShowCustomInfoBanner = message.IsNotificationPeriodStarted;

        if (IsPremium)
        {
            CustomBannerMessage = "Your VPN provider is changing to ExampleVPN on April 24!";

            return Task.CompletedTask;
        }

        CustomBannerMessage = "Free user message";

        return Task.CompletedTask;
    }

    /// <summary>
    /// Runs at startup and again on each timer tick. Only non-premium users read remote
    /// configuration, a missing configuration leaves the current limit unchanged, and the banner
    /// check and view event also run only for them. The expiry flag is refreshed on every call,
    /// while servers are loaded only when none are held yet. In that case the result of
    /// LoadServersAsync is returned; otherwise the result is true.
    /// </summary>
    public override async Task<bool> LoadContentAsync()
    {
        if (!IsPremium)
        {
            var promotionData = await _remoteConfigurationService.GetConfigurationAsync();
            if (promotionData is not null)
            {
                _dataCapLimit = promotionData.DataCapInfo.UsageLimitMb;
            }

            await _messageBus.HandleAsync(new VerifyBannerDisplayCommand());
            SendBannerEvent();
        }

        IsUserServiceExpired = await IsUserServicesExpired();
        if (Servers?.Count > 0)
        {
            return true;
        }

        return await LoadServersAsync();
    }

    /// <summary>
    /// Registers this instance for each message type in its handler list. Unsubscribe mirrors this
    /// list entry for entry, so a handler added here must be added there too.
    /// </summary>
    public void Subscribe()
    {
        _messageBus.Subscribe<VpnConnectedMessage>(this);
        _messageBus.Subscribe<VpnDisconnectedMessage>(this);
        _messageBus.Subscribe<CantConnectVpn>(this);
        _messageBus.Subscribe<ConnectionBlocked>(this);
        _messageBus.Subscribe<ServersUpdated>(this);
        _messageBus.Subscribe<FirstConnectMessage>(this);
        _messageBus.Subscribe<VpnConnectingMessage>(this);
        _messageBus.Subscribe<UsedDataMessage>(this);
        _messageBus.Subscribe<ConnectCustomServer>(this);
        _messageBus.Subscribe<ConnectDisconnectVpn>(this);
        _messageBus.Subscribe<DataCapLimitMessage>(this);
        _messageBus.Subscribe<ShowBannerMessage>(this);
        _messageBus.Subscribe<PauseVpnConnectionMessage>(this);
        _messageBus.Subscribe<ResumeVpnConnectionMessage>(this);
        _messageBus.Subscribe<FeedbackEnteredMessage>(this);
        _messageBus.Subscribe<DisconnectVpnMessage>(this);
        _messageBus.Subscribe<BestConnectionInfoReceivedMessage>(this);
        _messageBus.Subscribe<NetworkStatusChangedMessage>(this);
        _messageBus.Subscribe<AutoConnectMessage>(this);
        _messageBus.Subscribe<CancelConnectionMessage>(this);
        _messageBus.Subscribe<NonRfcIpRangeMessage>(this);
        _messageBus.Subscribe<ShowRemoteConfigInfoMessage>(this);
    }

    public void Unsubscribe()
    {
        _messageBus.Unsubscribe<VpnConnectedMessage>(this);
        _messageBus.Unsubscribe<VpnDisconnectedMessage>(this);
        _messageBus.Unsubscribe<CantConnectVpn>(this);
        _messageBus.Unsubscribe<ConnectionBlocked>(this);
        _messageBus.Unsubscribe<ServersUpdated>(this);
        _messageBus.Unsubscribe<FirstConnectMessage>(this);
        _messageBus.Unsubscribe<VpnConnectingMessage>(this);
        _messageBus.Unsubscribe<UsedDataMessage>(this);
        _messageBus.Unsubscribe<ConnectCustomServer>(this);
        _messageBus.Unsubscribe<ConnectDisconnectVpn>(this);
        _messageBus.Unsubscribe<DataCapLimitMessage>(this);
        _messageBus.Unsubscribe<ShowBannerMessage>(this);
        _messageBus.Unsubscribe<PauseVpnConnectionMessage>(this);
        _messageBus.Unsubscribe<ResumeVpnConnectionMessage>(this);
        _messageBus.Unsubscribe<FeedbackEnteredMessage>(this);
        _messageBus.Unsubscribe<DisconnectVpnMessage>(this);
        _messageBus.Unsubscribe<BestConnectionInfoReceivedMessage>(this);
        _messageBus.Unsubscribe<NetworkStatusChangedMessage>(this);
        _messageBus.Unsubscribe<AutoConnectMessage>(this);
        _messageBus.Unsubscribe<CancelConnectionMessage>(this);
        _messageBus.Unsubscribe<NonRfcIpRangeMessage>(this);
        _messageBus.Unsubscribe<ShowRemoteConfigInfoMessage>(this);
    }

    protected abstract Task<bool> LoadServersAsync();

    protected abstract Task<bool> ReloadServersAsync(IList<Server> servers);

    protected abstract Task SearchQuickConnectServers(string value);

    protected abstract Task SearchServers(string value);

    protected abstract Task SetRecentConnectionServers();

    protected abstract Task ShowMultiHopInformationDialog();

    protected abstract Task ShowSafeSwapInformationDialog();

    /// <summary>
    /// Clears all four quick-search result sets and resets the empty flag, so "no results" is not
    /// shown before a new search runs.
    /// </summary>
    protected Task ClearQuickSearchResults()
    {
        AllServersQuickSearchResult.Clear();
        MultiHopServersQuickSearchResult.Clear();
        SafeSwapServersQuickSearchResult.Clear();
        StreamingServersQuickSearchResult.Clear();
        IsQuickConnectSearchResultEmpty = false;

        return Task.CompletedTask;
    }

    /// <summary>
    /// Same as ClearQuickSearchResults, for the main search results and IsSearchResultEmpty.
    /// </summary>
    protected Task ClearSearchResults()
    {
        AllServersSearchResult.Clear();
        MultiHopServersSearchResult.Clear();
        SafeSwapServersSearchResult.Clear();
        StreamingServersSearchResult.Clear();
        IsSearchResultEmpty = false;

        return Task.CompletedTask;
    }

    /// <summary>
    /// Concatenates the region lists, then the SafeSwap, Streaming and MultiHop lists. It must run
    /// after those lists are filled, because FindServers reads only this snapshot.
    /// </summary>
    protected void CreateSearchContinentList()
    {
        _searchContinentList = NorthAmericaServerList
            .Concat(EuropeServerList)
            .Concat(AsiaServerList)
            .Concat(AfricaServerList)
            .Concat(OceaniaServerList)
            .Concat(AntarcticaServerList)
            .Concat(SouthAmericaServerList)
            .Concat(SafeSwapServerList)
            .Concat(StreamingServerList)
            .Concat(MultiHopServerList)
            .ToList();
    }

    /// <summary>
    /// Case-insensitive substring match on FullServerName across every server of every snapshot
    /// country. For example, "york" matches "New York". An empty string matches every server.
    /// isFromHomeView decides which empty flag is set, and CreateSearchContinentList must have run
    /// first.
    /// </summary>
    protected List<ServerItemDto> FindServers(string value, bool isFromHomeView = false)
    {
        var foundServers = _searchContinentList
            .SelectMany(x => x.Servers)
            .Where(s => s.FullServerName.ToLower().Contains(value.ToLower()))
            .ToList();
        if (isFromHomeView)
        {
            IsSearchResultEmpty = !foundServers.Any();
        }
        else
        {
            IsQuickConnectSearchResultEmpty = !foundServers.Any();
        }

        return foundServers;
    }

    protected async Task SetActiveServerAsync(int serverId, GroupType serverType, ButtonState state)
    {
        if (serverId == 0)
        {
            return;
        }

        // The same id can appear under several group types, so the type narrows the match. Unknown
        // takes the first entry with that id; an id missing from the list, or no list yet, gives
        // no active server.
        ActiveServer = ToServerItemDto(serverType == GroupType.Unknown
            ? Servers?.FirstOrDefault(s => s.Id == serverId)
            : Servers?.FirstOrDefault(s => s.Id == serverId && s.Type == serverType));

        if (ActiveServer is not null)
        {
            await UpdateServerStatus(ActiveServer, state, false);
        }
    }

    /// <summary>
    /// Groups servers by country, ordered by city within each group. VerifyServerChanges first
    /// drops countries no longer present, then each group replaces its country entry. Updated and
    /// new countries therefore end up at the end of the list, in the order they first appear in
    /// servers.
    /// </summary>
    protected async Task SetAllServerList(IList<Server> servers, ObservableCollection<CountryItemDto> countryList)
    {
        var groupedCountries = servers
            .GroupBy(x => x.CountryName)
            .Select(group => group.OrderBy(s => s.CityName))
            .ToList();

        await VerifyServerChanges(servers, countryList, groupedCountries);

        foreach (var countryServers in groupedCountries)
        {
            await UpdateServerList(countryList, countryServers);
        }
    }

    /// <summary>
    /// Same rebuild as SetAllServerList, written into SafeSwapServerList.
    /// </summary>
    protected async Task SetMultiExitServersList(IList<Server> servers)
    {
        var groupedCountries = servers
            .GroupBy(x => x.CountryName)
            .Select(group => group.OrderBy(s => s.CityName))
            .ToList();

        await VerifyServerChanges(servers, SafeSwapServerList, groupedCountries);

        foreach (var countryServers in groupedCountries)
        {
            await UpdateServerList(SafeSwapServerList, countryServers);
        }
    }

    /// <summary>
    /// Same rebuild as SetAllServerList, written into MultiHopServerList.
    /// </summary>
    protected async Task SetMultiHopServerList(IList<Server> servers)
    {
        var groupedCountries = servers
            .GroupBy(x => x.CountryName)
            .Select(group => group.ToList().OrderBy(s => s.CityName))
            .ToList();

        await VerifyServerChanges(servers, MultiHopServerList, groupedCountries);

        foreach (var countryServers in groupedCountries)
        {
            await UpdateServerList(MultiHopServerList, countryServers);
        }
    }

    /// <summary>
    /// Copies IsAvailable from the current Servers onto each stored previous server, matching by id
    /// only. A server missing from Servers keeps its stored flag.
    /// </summary>
    protected Task SetRecentConnectionsAvailability(IList<Server> previousServers)
    {
        foreach (var server in previousServers)
        {
            var serverOnCurrentList = Servers.FirstOrDefault(s => s.Id == server.Id);

            if (serverOnCurrentList != null)
            {
                server.IsAvailable = serverOnCurrentList.IsAvailable;
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries that are still unchecked. Each previous
    /// server without an entry of the same id and type in Servers is deleted from storage and from
    /// the list before the recent list is rebuilt.
    /// </summary>
    protected async Task SetRecentConnectionServers(IList<Server> previousServers)
    {
        for (var i = previousServers.Count - 1; i >= 0; i--)
        {
            var isServerListed = Servers.Any(s => s.Id == previousServers[i].Id && s.Type == previousServers[i].Type);
            if (!isServerListed)
            {
                await _previousConnectionsService.DeletePreviousServerAsync(previousServers[i]);
                previousServers.RemoveAt(i);
            }
        }

        await UpdateRecentConnectionServerList(previousServers);
    }

    /// <summary>
    /// Same rebuild as SetAllServerList, written into StreamingServerList.
    /// </summary>
    protected async Task SetStreamingServerList(IList<Server> servers)
    {
        var groupedCountries = servers
            .GroupBy(x => x.CountryName)
            .Select(group => group.ToList().OrderBy(s => s.CityName))
            .ToList();

        await VerifyServerChanges(servers, StreamingServerList, groupedCountries);

        foreach (var countryServers in groupedCountries)
        {
            await UpdateServerList(StreamingServerList, countryServers);
        }
    }

    /// <summary>
    /// Null gives null. Several flags and names are derived by scanning Servers, so Servers must be
    /// set, and each conversion scans it more than once. The item shares this view model's command
    /// instances, so list rows invoke the same commands.
    /// </summary>
    protected ServerItemDto ToServerItemDto(Server server)
    {
        if (server == null)
        {
            return null;
        }

        return new ServerItemDto
        {
            Id = server.Id,
            LocationId = server.LocationId,
            CountryIsoCode = SetServerCountryIsoCode(server),
            CityName = SetServerCityName(server),
            ServerName = server.Name,
            ServerCountryCodeName = SetServerCountryCodeName(server),
            ServerCountryName = SetServerCountryName(server),
            ConnectServerCommand = ConnectServer,
            PauseConnectionCommand = PauseConnectionCommand,
            ResumeConnectionCommand = ResumeConnectionCommand,
            Continent = server.Continent,
            IsStreamingIconVisible = HasMatchingStreamingServer(server),
            IsPremiumPathVisible = SetPremiumPathVisible(server),
            IsTenGbps = IsServerTenGbps(server),
            IsPremium = SetPremiumPathVisible(server),
            GroupType = server.Type,
            IsAvailable = server.IsAvailable
        };
    }

    /// <summary>
    /// Setting Disconnected clears ActiveServer after its state is written. Any caller that still
    /// needs the active server must read it before this runs.
    /// </summary>
    protected Task UpdateActiveServerStatus(ButtonState state, bool isPaused)
    {
        if (ActiveServer != null)
        {
            ActiveServer.ConnectionState = state;
            ActiveServer.IsPaused = isPaused;
        }

        if (state == ButtonState.Disconnected)
        {
            ActiveServer = null;
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Finds the list entry by id and group type across all region lists. No match changes nothing.
    /// </summary>
    protected Task UpdateServerListStatus(int serverId, GroupType type, ButtonState state, bool isPaused)
    {
        var serverItemDto = FindServerBy(s => s.Id == serverId && s.GroupType == type);
        if (serverItemDto is not null)
        {
            serverItemDto.ConnectionState = state;
            serverItemDto.IsPaused = isPaused;
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// The list entry is updated before the active server, because the active-server update may set
    /// ActiveServer to null. The server argument is still used for the list lookup. Both helpers
    /// complete synchronously.
    /// </summary>
    protected Task UpdateServerStatus(ServerItemDto server, ButtonState buttonState, bool isPaused)
    {
        UpdateServerListStatus(server.Id, server.GroupType, buttonState, isPaused);
        UpdateActiveServerStatus(buttonState, isPaused);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Display name when a country has one city. Most groups give "ISO - City", for example "CA -
    /// Toronto". SafeSwap gives the country name, MultiHop gives the continent, and any other type
    /// gives the server's own Name.
    /// </summary>
    private static string ServerNameFromGroupType(Server server)
    {
        return server.Type switch
        {
            GroupType.Standard => server.CountryIsoCode.ToUpper() + " - " + server.CityName,
            GroupType.Free => server.CountryIsoCode.ToUpper() + " - " + server.CityName,
            GroupType.Streaming => server.CountryIsoCode.ToUpper() + " - " + server.CityName,
            GroupType.Premium => server.CountryIsoCode.ToUpper() + " - " + server.CityName,
            GroupType.SafeSwap => server.CountryName,
            GroupType.MultiHop => server.Continent,
            GroupType.TenGbPs => server.CountryIsoCode.ToUpper() + " - " + server.CityName,
            _ => server.Name
        };
    }

    /// <summary>
    /// MultiHop entries show the continent in place of the city. The two helpers below do the same
    /// for the ISO code and the country name.
    /// </summary>
    private static string SetServerCityName(Server server)
    {
        return server.Type == GroupType.MultiHop ? server.Continent : server.CityName;
    }

    private static string SetServerCountryIsoCode(Server server)
    {
        return server.Type == GroupType.MultiHop ? server.Continent : server.CountryIsoCode;
    }

    private static string SetServerCountryName(Server server)
    {
        return server.Type == GroupType.MultiHop ? server.Continent : server.CountryName;
    }

    /// <summary>
    /// Cancels the pending connect token, clears connecting, shows Disconnected and resets the
    /// active server. With disconnectVpn false, an already connected tunnel is kept.
    /// </summary>
    private async Task CancelConnectionAsync(bool disconnectVpn = true)
    {
        if (_cts is not null)
        {
            await _cts.CancelAsync();
        }

        await SetIsConnectingStateAsync(false);
        MainButtonState = ButtonState.Disconnected;

        if (ActiveServer is not null)
        {
            await UpdateServerStatus(ActiveServer, ButtonState.Disconnected, false);
        }

        if (IsVpnConnected && disconnectVpn)
        {
            await DisconnectVpnAsync();
        }
    }

    private bool CanConnectVpnServer(ServerItemDto arg)
    {
        return !_isConnecting;
    }

    /// <summary>
    /// Switches the tab first, then asks non-premium users to unlock when they open the PrivacyPro
    /// tab.
    /// </summary>
    private async Task ChangeServerGroupTab(SelectedServerListTab value)
    {
        SelectedServerListTab = value;

        if (!IsPremium && value == SelectedServerListTab.PrivacyPro)
        {
            await _messageBus.HandleAsync(new UnlockPrivacyProDialogActionCommand());
        }
    }

    private void CloseBanner()
    {
        _analyticsService.RecordEvent(new AnalyticsEvent("banner_close"));
        ActiveBanner = DiscountBanner.None;
    }

    private async Task CloseFeedbackLabel()
    {
        await _messageBus.HandleAsync(new ToggleFeedbackLabelCommand(false));
    }

    /// <summary>
    /// Acts as a three-way toggle. An attempt in flight is cancelled, a live tunnel is
    /// disconnected, and otherwise a running pause is reset before connecting to the configured
    /// quick-connect server or the best server.
    /// </summary>
    private async Task ConnectDisconnectVpnAsync()
    {
        if (_isConnecting)
        {
            await CancelConnectionAsync();
            _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("vpn_cancel")));

            return;
        }

        if (IsVpnConnected)
        {
            await DisconnectVpnAsync();
        }
        else
        {
            if (IsServerPaused())
            {
                await ResetPause();
            }

            _logger.LogInformation("Connecting best server.");

            await SetIsConnectingStateAsync(true);
            await ConnectToCustomServer();
        }
    }

    /// <summary>
    /// Only reached when no connect is in flight and the VPN is off. See ConnectDisconnectVpnAsync.
    /// </summary>
    private async Task ConnectToCustomServer()
    {
        // The stored quick-connect server is used only for paying users whose quick-connect group
        // is neither Fastest nor Streaming. Everyone else gets the plain connect.
        if (_settingsService.QuickConnectServerGroupType is not (CustomConnectionServerGroup.Fastest or CustomConnectionServerGroup.Streaming) 
            && await IsUserPremium())
        {
            var quickConnectServer = await _settingsService.GetCustomServer(CustomConnectionServerType.QuickConnect);
            // A null stored server also passes this check, since null != 0. It then reaches
            // ConnectVpn(null) with group type Unknown. An id of 0 skips to the plain connect
            // below.
            if (quickConnectServer?.Id != 0)
            {
                if (quickConnectServer?.IsAvailable == false)
                {
                    await ShowQuickConnectServerUnderMaintenanceDialog();

                    return;
                }

                _selectedServerGroupType = quickConnectServer?.Type ?? GroupType.Unknown;
                
                _logger.LogInformation($"Connecting to custom server in location: {quickConnectServer?.Name}-{quickConnectServer?.LocationId}-{quickConnectServer?.Type}");
                
                await ConnectVpn(quickConnectServer);

                return;
            }
        }

        await ConnectVpn();
    }

    /// <summary>
    /// Null server means best server. The steps are: an expired service opens the upgrade dialog; a
    /// chosen server that fails the location check ends in HandleUserIneligibilityToConnect;
    /// otherwise a new token is created, connecting state and the spinner are set, and the command
    /// is sent on the bus.
    /// </summary>
    private async Task ConnectVpn(Server server = null)
    {
        var details = await _userDetailsQueryService.GetUserDetailsAsync();

        if (await IsUserServicesExpired())
        {
            await SetIsConnectingStateAsync(false);
            await _messageBus.PublishAsync(new OpenUpgradeDialogMessage());

            return;
        }

        if (server is not null)
        {
            _selectedServerGroupType = server.Type;
            // This helper returns true when the user may not connect, that is, when the server is
            // unavailable or is premium for a non-premium user.
            if (UserShouldBeEligibleToConnectForServerInLocation(ToServerItemDto(server), details))
            {
                await SetIsConnectingStateAsync(false);
                await HandleUserIneligibilityToConnect(ToServerItemDto(server));

                return;
            }
        }

        _cts = new CancellationTokenSource();
            
        await _dispatcher.InvokeAsync(async () => await SetIsConnectingStateAsync(true, server));
        MainButtonState = ButtonState.Spinning;

        if (server is null)
        {
            // Without a server, a placeholder active entry shows the spinner until
            // BestConnectionInfoReceivedMessage names the chosen server.
            SetActiveServerPlaceholder();
        }
            
        await _messageBus.HandleAsync(new ConnectVpn(server, _cts.Token));
    }

    /// <summary>
    /// Selecting the server that is already active disconnects it. Otherwise the matching Server,
    /// by id and group type, is connected. If no match exists, selectedServer is null and
    /// ConnectVpn connects the best server.
    /// </summary>
    private async Task ConnectVpnServerAsync(ServerItemDto selectedServerItem)
    {
        if (IsServerPaused())
        {
            await ResetPause();
        }

        if (IsSelectedServerActive(selectedServerItem))
        {
            await DisconnectVpnAsync();
        }
        else
        {
            _selectedServerGroupType = selectedServerItem.GroupType;

            var selectedServer = Servers.FirstOrDefault(s => s.Id == selectedServerItem.Id && s.Type == selectedServerItem.GroupType);

            _logger.LogInformation($"Selected server in location {selectedServer?.Name}-{selectedServerItem.LocationId}-{selectedServerItem.GroupType}");
            
            await ConnectVpn(selectedServer);
        }
    }

    /// <summary>
    /// During a pause the tunnel is already down, so disconnecting only ends the pause and marks
    /// the server Disconnected.
    /// </summary>
    private async Task DisconnectVpn()
    {
        if (ActiveServer is { IsPaused: true, ConnectionState: ButtonState.Connected })
        {
            await ResetPause();
        }
        else
        {
            await DisconnectVpnAsync();
        }
    }

    /// <summary>
    /// The UI flips to Disconnected before the bus command is sent. Connecting is cleared on the
    /// dispatcher, and the feedback label is shown afterwards.
    /// </summary>
    private async Task DisconnectVpnAsync()
    {
        if (_isDisconnecting)
        {
            return;
        }

        _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("vpn_stop")));

        _isDisconnecting = true;
        // A disconnect ends reconnect-on-network-return; the network-loss path arms it again
        // right after.
        _isReconnectNeeded = false;
        _logger.LogInformation("Disconnecting VPN connection.");
        MainButtonState = ButtonState.Disconnected;
        IsVpnConnected = false;
        await _dispatcher.InvokeAsync(async () => await SetIsConnectingStateAsync(false));

        await _messageBus.HandleAsync(new DisconnectVpn());
        await _messageBus.HandleAsync(new ToggleFeedbackLabelCommand(true));
        _isDisconnecting = false;
    }

    /// <summary>
    /// Searches the region lists in the order GetContinentList gives and returns the first matching
    /// item, or null.
    /// </summary>
    private ServerItemDto FindServerBy(Func<ServerItemDto, bool> predicate)
    {
        foreach (var continent in GetContinentList())
        {
            var server = continent.SelectMany(x => x.Servers).FirstOrDefault(predicate);

            if (server != null)
            {
                return server;
            }
        }

        return null;
    }

    private List<IEnumerable<CountryItemDto>> GetContinentList()
    {
        return
        [
            NorthAmericaServerList,
            EuropeServerList,
            AsiaServerList,
            AfricaServerList,
            OceaniaServerList,
            AntarcticaServerList,
            SouthAmericaServerList,
            SafeSwapServerList,
            StreamingServerList,
            MultiHopServerList
        ];
    }

    /// <summary>
    /// An unavailable server gets the maintenance dialog and an analytics event. SafeSwap, MultiHop
    /// and Streaming servers get their information dialogs. Any other case publishes
    /// UserShouldUpgradeAccount.
    /// </summary>
    private async Task HandleUserIneligibilityToConnect(ServerItemDto selectedServerItem)
    {
        _logger.LogInformation($"User are not eligible to connect to selected location, {selectedServerItem?.ServerName}-{selectedServerItem?.LocationId}");
        
        if (selectedServerItem is not null)
        {
            if (selectedServerItem.IsAvailable == false)
            {
                await ShowServerUnderMaintenanceDialog();

                _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("maintenance_view", new KeyValuePair<string, string>("ServerName", selectedServerItem.ServerName))));

                return;
            }

            switch (selectedServerItem.GroupType)
            {
                case GroupType.SafeSwap:
                    await ShowSafeSwapInformationDialog();
                    return;
                case GroupType.MultiHop:
                    await ShowMultiHopInformationDialog();
                    return;
                case GroupType.Streaming:
                    await ShowStreamingInformationDialog();
                    return;
            }
        }

        await _messageBus.PublishAsync(new UserShouldUpgradeAccount { ServerName = selectedServerItem.ServerName });
    }

    /// <summary>
    /// True for a non-streaming server whose id also appears as a Streaming entry, so the streaming
    /// icon can be shown on it.
    /// </summary>
    private bool HasMatchingStreamingServer(Server server)
    {
        return server.Type != GroupType.Streaming && Servers.FirstOrDefault(s => s.Id == server.Id && s.Type == GroupType.Streaming) is not null;
    }

    /// <summary>
    /// Needs both id and group type to match. With no active server, the comparison is false.
    /// </summary>
    private bool IsSelectedServerActive(ServerItemDto selectedServerItem)
    {
        return ActiveServer?.Id == selectedServerItem.Id && ActiveServer.GroupType == selectedServerItem.GroupType;
    }

    /// <summary>
    /// A pause counts only while the pause timer runs and an active server exists to resume.
    /// </summary>
    private bool IsServerPaused()
    {
        return _pauseTimerService.IsEnabled() && ActiveServer != null;
    }

    private bool IsServerTenGbps(Server server)
    {
        return Servers.Any(s => s.Id == server.Id && s.Type == GroupType.TenGbPs);
    }

    /// <summary>
    /// Asks the user-details service directly, unlike the abstract IsPremium property.
    /// </summary>
    private async Task<bool> IsUserPremium()
    {
        var details = await _userDetailsQueryService.GetUserDetailsAsync();

        return details.GroupType == UserGroupType.Premium;
    }

    private async Task<bool> IsUserServicesExpired()
    {
        return await _userDetailsQueryService.IsUserServiceExpired();
    }

    /// <summary>
    /// Opens a fixed announcement page in the browser.
    /// </summary>
    private void OpenBrowser()
    {
        _browserService.OpenBrowser("https://vpn-vendor.example/blog/announcement");
    }

    private async Task OpenUpgradeDialog()
    {
        await _messageBus.PublishAsync(new OpenUpgradeDialogMessage());
    }

    private async Task PauseCurrentConnection()
    {
        await _messageBus.PublishAsync(new ShowPauseConnectionDialog());
    }

    /// <summary>
    /// Stops both pause timers and marks the active server Disconnected, which also clears
    /// ActiveServer. It expects ActiveServer to be set.
    /// </summary>
    private async Task ResetPause()
    {
        _pauseTimerService.Stop();
        _activeTimeUpdateService.StopPauseActiveTimer();
        await UpdateServerStatus(ActiveServer, ButtonState.Disconnected, false);
    }

    /// <summary>
    /// Marks the first list entry found in the Connected state as Disconnected. This runs before a
    /// new attempt, so the old row stops showing Connected.
    /// </summary>
    private Task ResetServerState()
    {
        var server = FindServerBy(s => s.ConnectionState == ButtonState.Connected);

        if (server is not null)
        {
            server.ConnectionState = ButtonState.Disconnected;
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Ignored unless a pause is running.
    /// </summary>
    private async Task ResumeCurrentConnection()
    {
        if (!_pauseTimerService.IsEnabled())
        {
            return;
        }

        await ResumeVpnConnection();
    }

    /// <summary>
    /// Ending the pause always happens first. When offline, it stops there and the VPN stays off;
    /// otherwise the last stored server is connected again.
    /// </summary>
    private async Task ResumeVpnConnection()
    {
        await ResetPause();

        if (IsInternetUnreachable)
        {
            return;
        }

        var previousServer = ToServerItemDto(await _previousConnectionsService.GetLastConnectedServerAsync());
        await ConnectVpnServerAsync(previousServer);

        _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("vpn_continue")));
    }

    /// <summary>
    /// Only the SummerSale banner records a view event.
    /// </summary>
    private void SendBannerEvent()
    {
        if (ActiveBanner == DiscountBanner.SummerSale)
        {
            _analyticsService.RecordEvent(new AnalyticsEvent("banner_view", new KeyValuePair<string, string>("Banner", "summer_sale")));
        }
    }

    /// <summary>
    /// The placeholder has no id, so status updates keyed on id do not match any list entry.
    /// </summary>
    private void SetActiveServerPlaceholder()
    {
        ActiveServer = new ServerItemDto
        {
            ConnectionState = ButtonState.Spinning,
            IsAvailable = true
        };
    }

    /// <summary>
    /// Negative values are ignored. Both figures are divided by 1000 and rounded to 2 places. For
    /// example, a limit of 5000 with 1234 used gives UsedData 1.23 and a remaining balance of 3.77.
    /// Usage above the limit gives a negative balance.
    /// </summary>
    private void SetDataUsage(double usedData)
    {
        if (usedData < 0)
        {
            return;
        }

        UsedData = Math.Round(usedData / 1000, 2);
        DataCapRemainingBalance = Math.Round((_dataCapLimit - usedData) / 1000, 2);
    }

    private async Task SetIsConnectingStateAsync(bool state, Server selectedServer = null)
    {
        // `is` binds tighter than `==`, so this is true only when the flag changes. For example,
        // _isConnecting false with state true gives false == false, which is true.
        var shouldRaiseEvent = _isConnecting == state is false;
        _isConnecting = state;

        // Starting a connect clears the old Connected row and marks the chosen server as spinning.
        // Ending it while the button shows Disconnected re-applies Disconnected to an unpaused
        // active server, which clears ActiveServer.
        if (state)
        {
            if (ActiveServer is not null)
            {
                await ResetServerState();
            }

            if (selectedServer is not null)
            {
                await SetActiveServerAsync(selectedServer.Id, selectedServer.Type, ButtonState.Spinning);
            }
        }
        else if (ActiveServer is { IsPaused: false } && MainButtonState == ButtonState.Disconnected)
        {
            await SetActiveServerAsync(ActiveServer.Id, ActiveServer.GroupType, ButtonState.Disconnected);
        }


        if (shouldRaiseEvent)
        {
            await _dispatcher.InvokeAsync(() => ConnectServer.RaiseCanExecuteChanged());
        }
    }

    /// <summary>
    /// A Streaming server is shown as premium to a non-premium user only when no Standard entry
    /// shares its id. Any other non-Standard type is shown as premium to every non-premium user.
    /// </summary>
    private bool SetPremiumPathVisible(Server server)
    {
        return server.Type == GroupType.Streaming
            ? Servers.FirstOrDefault(s => s.Id == server.Id && s.Type == GroupType.Standard) is null && !IsPremium
            : !IsPremium && server.Type != GroupType.Standard;
    }

    /// <summary>
    /// Counts distinct city names per country across Servers. For example, US servers in New York
    /// and Miami give the country name, while a country whose only city is Toronto gives "CA -
    /// Toronto". A city name already seen is counted only under the first server that carries it.
    /// </summary>
    private string SetServerCountryCodeName(Server server)
    {
        var countryHasSeveralCities = Servers
            .DistinctBy(s => s.CityName)
            .GroupBy(s => s.CountryName)
            .Where(s => s.Count() > 1)
            .Any(s => s.Key == server.CountryName);

        if (countryHasSeveralCities)
        {
            return SetServerCountryName(server);
        }

        return ServerNameFromGroupType(server);
    }

    /// <summary>
    /// Sample data for the design-time constructor only.
    /// </summary>
    private void SetupDesignTimeServerData()
    {
        ActiveServer = new ServerItemDto {ServerName = "United States", Id = 1, ConnectionState = ButtonState.Connected, ServerCountryCodeName = "New York", GroupType = GroupType.Standard, IsPaused = false, IsAvailable = true, ActiveTime = "01:27:02"};

        NorthAmericaServerList.Add(new CountryItemDto
        {
            CountryIsoCode = "us",
            CountryName = "United States",
            IsCountriesVisible = true,
            Servers = new ObservableCollection<ServerItemDto>
            {
                new()
                {
                    ServerName = "United States",
                    ServerCountryName = "United States", 
                    CityName = "Miami",
                    Id = 2,
                    CountryIsoCode = "us",
                    ConnectionState = ButtonState.Disconnected,
                    ServerCountryCodeName = "Server",
                    GroupType = GroupType.Standard, 
                    IsPaused = false,
                    IsAvailable = false
                }
            }
        });

        NorthAmericaServerList.Add(new CountryItemDto
        {
            CountryIsoCode = "ca",
            CountryName = "Canada",
            IsCountriesVisible = false,
            Servers = new ObservableCollection<ServerItemDto>
            {
                new()
                {
                    ServerName = "Canada",
                    ServerCountryName = "Canada",
                    CityName = "Toronto",
                    Id = 21,
                    CountryIsoCode = "ca",
                    ConnectionState = ButtonState.Disconnected,
                    ServerCountryCodeName = "Server",
                    GroupType = GroupType.Standard,
                    IsPaused = false,
                    IsAvailable = true
                }
            }
        });

        AfricaServerList.Add(new CountryItemDto
        {
            CountryIsoCode = "af",
            CountryName = "South Africa",
            IsCountriesVisible = false,
            Servers = new ObservableCollection<ServerItemDto>
            {
                new()
                {
                    ServerName = "South Africa",
                    CityName = "Africa",
                    ServerCountryName = "South Africa",
                    Id = 3,
                    CountryIsoCode = "af",
                    ConnectionState = ButtonState.Disconnected,
                    ServerCountryCodeName = "Server",
                    GroupType = GroupType.Free,
                    IsPaused = false,
                    IsPremium = true,
                    IsTenGbps = true
                }
            }
        });
    }

    /// <summary>
    /// The confirm button connects the best server in place of the unavailable auto-connect server.
    /// </summary>
    private async Task ShowAutoConnectServerUnderMaintenanceDialog()
    {
        await _messageBus.PublishAsync(new ShowConfirmationDialog
        {
            DialogTitle = Resources.Properties.Resources.AutoConnectServerUnderMaintenanceHeading,
            ConfirmationButtonContent = Resources.Properties.Resources.ConnectToFastest,
            CancelButtonContent = Resources.Properties.Resources.Close,
            Description = Resources.Properties.Resources.ServerUnderMaintenanceDescription,
            DialogImage = ConfirmationDialogImage.ServerUnderMaintenance,
            PrimaryButtonCallback =  async () => await ConnectVpn(),
            DoNotShowBusyState = true
        });
    }

    /// <summary>
    /// Same as the auto-connect dialog, with the quick-connect heading.
    /// </summary>
    private async Task ShowQuickConnectServerUnderMaintenanceDialog()
    {
        await _messageBus.PublishAsync(new ShowConfirmationDialog
        {
            DialogTitle = Resources.Properties.Resources.QuickConnectServerUnderMaintenanceHeading,
            ConfirmationButtonContent = Resources.Properties.Resources.ConnectToFastest,
            CancelButtonContent = Resources.Properties.Resources.Close,
            Description = Resources.Properties.Resources.ServerUnderMaintenanceDescription,
            DialogImage = ConfirmationDialogImage.ServerUnderMaintenance,
            PrimaryButtonCallback = async () => await ConnectVpn(),
            DoNotShowBusyState = true
        });
    }

    /// <summary>
    /// Information only. Its one button just closes the dialog.
    /// </summary>
    private async Task ShowServerUnderMaintenanceDialog()
    {
        await _messageBus.PublishAsync(new ShowConfirmationDialog
        {
            DialogTitle = Resources.Properties.Resources.ServerUnderMaintenanceHeading,
            ConfirmationButtonContent = Resources.Properties.Resources.GotIt,
            Description = Resources.Properties.Resources.ServerUnderMaintenanceDescription,
            DialogImage = ConfirmationDialogImage.ServerUnderMaintenance
        });
    }

    private async Task ShowStreamingInformationDialog()
    {
        await _messageBus.PublishAsync(new ShowStreamingInformationDialogMessage());
    }

    /// <summary>
    /// Runs on a thread-pool thread. The restart waits for LoadContentAsync to finish, and a failed
    /// refresh is logged and tried again at the next tick.
    /// </summary>
    private async void TimerElapsed(object sender, ElapsedEventArgs e)
    {
        try
        {
            await LoadContentAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to refresh the home content.");
        }

        _timer.Start();
    }

    /// <summary>
    /// Matches the same way as SetActiveServerAsync. With no match, null is passed to the service.
    /// </summary>
    private async Task UpdatePreviousConnectionServer(int serverId, GroupType selectedServerGroupType)
    {
        var server = selectedServerGroupType == GroupType.Unknown
            ? Servers.FirstOrDefault(s => s.Id == serverId)
            : Servers.FirstOrDefault(s => s.Id == serverId && s.Type == selectedServerGroupType);

        await _previousConnectionsService.UpdatePreviousServersAsync(server);
    }

    /// <summary>
    /// Replaces the whole collection instead of editing it, so bindings receive a new instance.
    /// </summary>
    private Task UpdateRecentConnectionServerList(IEnumerable<Server> servers)
    {
        var serverList = servers
            .Select(ToServerItemDto)
            .ToList();

        RecentConnectionsServerList = new ObservableCollection<ServerItemDto>(serverList);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Removes every existing country entry whose name matches the new items' ServerCountryName,
    /// then appends one fresh entry built from them. The group is never empty, since GroupBy only
    /// yields non-empty groups, so First() has an item. IsCountriesVisible is true when the country
    /// has more than one server.
    /// </summary>
    private async Task UpdateServerList(ObservableCollection<CountryItemDto> uiCountryList, IEnumerable<Server> countryServers)
    {
        var updatedServerList = countryServers.Select(ToServerItemDto).ToList();

        for (var i = uiCountryList.Count - 1; i >= 0; i--)
        {
            if (updatedServerList.Any(l => l.ServerCountryName == uiCountryList[i].CountryName))
            {
                await _dispatcher.InvokeAsync(() => uiCountryList.RemoveAt(i));
            }
        }

        await _dispatcher.InvokeAsync(() => uiCountryList.Add(new CountryItemDto
        {
            CountryIsoCode = updatedServerList.First().CountryIsoCode,
            CountryName = updatedServerList.First().ServerCountryName,
            IsCountriesVisible = updatedServerList.Count > 1,
            Servers = new ObservableCollection<ServerItemDto>(updatedServerList)
        }));
    }

    /// <summary>
    /// Returns true when the connection must be blocked. For example, an available premium server
    /// with a free user gives true, and the same server with a premium user gives false.
    /// </summary>
    private bool UserShouldBeEligibleToConnectForServerInLocation(ServerItemDto selectedServer, UserDetailsDto details)
    {
        if (!selectedServer.IsAvailable)
        {
            return true;
        }

        return details.GroupType != UserGroupType.Premium && selectedServer.IsPremium;
    }

    /// <summary>
    /// Walks backwards so RemoveAt keeps the unchecked indices valid. Removal goes through the
    /// dispatcher because the list is bound to the UI.
    /// </summary>
    private async Task VerifyServerChanges(IList<Server> servers, IList<CountryItemDto> countryList, ICollection groupedCountries)
    {
        for (var i = countryList.Count - 1; i >= 0; i--)
        {
            // True when no server in the new data has this country name, so that country entry
            // is removed. The scan runs whatever the counts, since a removed country may be
            // replaced by a new one.
            var isCountryMissing = servers.All(s => s.CountryName != countryList[i].CountryName);

            if (isCountryMissing)
            {
                await _dispatcher.InvokeAsync(() => countryList.RemoveAt(i));
            }
        }
    }
}
