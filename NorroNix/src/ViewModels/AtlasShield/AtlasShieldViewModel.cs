/*
 * Holds the bindable state behind a tracker-blocking screen: blocked and detected tracker counts,
 * the tracker list, a daily average, and flags for VPN connection, blocking, shield and free
 * accounts. Most of this state changes only when one of the seven subscribed message types reaches
 * a HandleAsync method. Initialize and LoadContentAsync request trackers through the message bus
 * and read the connection, protocol and user details. User commands publish navigation messages or
 * open confirmation dialogs. Turning blocking on or off runs through a dialog callback that saves
 * the setting and then reconnects the VPN, with GrayOut and the busy state raised around the work.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.Dispatcher;
using NorroNix.Dto;
using NorroNix.Navigation;
using NorroNix.Resources.Properties;
using NorroNix.Services;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using NorroNix.ViewModels.Contracts.AtlasShield;
using GalaSoft.MvvmLight.Command;
using MvvmDialogs;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace NorroNix.ViewModels.AtlasShield;

/// <summary>
/// Implements one IMessageHandler per message type, so each HandleAsync overload below is the bus
/// entry point for that message once the constructor subscribes it.
/// </summary>
public class AtlasShieldViewModel : ViewModelBase, IAtlasShieldViewModel,
    IMessageHandler<UserDetailsChanged>,
    IMessageHandler<TrackersReceivedMessage>,
    IMessageHandler<TrackersClearedMessage>,
    IMessageHandler<AtlasShieldBlockingSettingChangedMessage>,
    IMessageHandler<AtlasShieldEnabledSettingChangedMessage>,
    IMessageHandler<VpnConnectedMessage>,
    IMessageHandler<CurrentSessionTrackersReceivedMessage>
{
    private readonly IAnalyticsService _analyticsService;
    private readonly IBusyStateService _busyStateService;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IDialogService _dialogService;
    private readonly IDispatcher _dispatcher;
    private readonly IMessageBus _messageBus;
    private readonly ISettingsService _settingsService;
    private readonly IUserDetailsQueryService _userDetailsQueryService;
    private readonly IViewModelLocator _viewModelLocator;
    private readonly IVpnConnectionManager _vpnConnectionManager;

    #region Constructors

    /// <summary>
    /// Assigns no services or commands and subscribes to nothing, so an instance built here shows
    /// only the fixed sample values and cannot run any action.
    /// </summary>
    public AtlasShieldViewModel()
    {
        // for designer
        IsVpnConnected = true;
        IsBlockingEnabled = true;
        IsAtlasShieldEnabled = true;
        IsTrackersExist = true;
        AllTimeBlockedTrackers = 32;
        DetectedTrackersCount = 75;

        AllTrackersList = new ObservableCollection<TrackerItemDto>()
        {
            new TrackerItemDto { Count = 13, DomainName = "domain.el", IsBlocked = true, DateTime = "2022-05-08"},
            new TrackerItemDto { Count = 2, DomainName = "tracker.as", IsBlocked = false, DateTime = "2022-05-08" },
            new TrackerItemDto { Count = 7, DomainName = "ale.as", IsBlocked = true, DateTime = "2022-05-08" }
        };
    }

    /// <summary>
    /// Stores every service before anything else runs, because the commands and message handlers
    /// built and subscribed below rely on these fields.
    /// </summary>
    public AtlasShieldViewModel(
        IAnalyticsService analyticsService,
        IBusyStateService busyStateService,
        IDateTimeProvider dateTimeProvider,
        IDialogService dialogService,
        IDispatcher dispatcher,
        IMessageBus messageBus,
        ISettingsService settingsService,
        IUserDetailsQueryService userDetailsQueryService,
        IViewModelLocator viewModelLocator,
        IVpnConnectionManager vpnConnectionManager)
    {
        _analyticsService = analyticsService;
        _busyStateService = busyStateService;
        _dateTimeProvider = dateTimeProvider;
        _dialogService = dialogService;
        _dispatcher = dispatcher;
        _messageBus = messageBus;
        _settingsService = settingsService;
        _userDetailsQueryService = userDetailsQueryService;
        _viewModelLocator = viewModelLocator;
        _vpnConnectionManager = vpnConnectionManager;

        // Each command only forwards to a private method further down; the async ones are awaited
        // inside the lambda.
        BackCommand = new RelayCommand(async () => await GoBackToAssistantView());
        GoToInfoViewCommand = new RelayCommand(GoToInfoView);
        OpenClearTrackersDialogCommand = new RelayCommand(async () => await OpenClearTrackersDialog());
        TurnOnAtlasShieldCommand = new RelayCommand(async () => await OpenSettingsView());
        EnableAtlasShieldBlockingCommand = new RelayCommand(async () => await EnableAtlasShieldBlocking());
        DisableAtlasShieldBlockingCommand = new RelayCommand(async () => await DisableAtlasShieldBlocking());
        TurnOnVpnCommand = new RelayCommand(async () => await ConnectToVpn());
        ChangeProtocolCommand = new RelayCommand(async () => await ChangeProtocol());

#pragma warning disable MA0004
#pragma warning disable VSTHRD110
        // Subscribe to events
        IsBlockingEnabled = _settingsService.IsAtlasShieldBlockingEnabled;
        // The flags start from the saved settings, and the setting-changed handlers keep them in
        // step afterwards; subscribing after seeding means no handler can overwrite these values
        // before they are set.
        IsAtlasShieldEnabled = _settingsService.IsAtlasShieldEnabled;
        // Registers this instance for all seven handled message types, from here until the end of
        // the constructor; a type left out here would never reach its HandleAsync overload.
        messageBus.Subscribe<UserDetailsChanged>(this);
        messageBus.Subscribe<TrackersReceivedMessage>(this);
        messageBus.Subscribe<TrackersClearedMessage>(this);
        messageBus.Subscribe<AtlasShieldBlockingSettingChangedMessage>(this);
        messageBus.Subscribe<AtlasShieldEnabledSettingChangedMessage>(this);
        messageBus.Subscribe<VpnConnectedMessage>(this);
        messageBus.Subscribe<CurrentSessionTrackersReceivedMessage>(this);
#pragma warning restore VSTHRD110
#pragma warning restore MA0004
    }

    #endregion

    #region Public Properties

    public int AllTimeBlockedTrackers
    {
        get => _allTimeBlockedTrackers;
        set
        {
            // Every property setter in this class follows this pattern: an equal value returns
            // early, so bindings get no change notification when nothing changed.
            if (_allTimeBlockedTrackers == value)
            {
                return;
            }

            _allTimeBlockedTrackers = value;
            RaisePropertyChanged(nameof(AllTimeBlockedTrackers));
        }
    }

    public ObservableCollection<TrackerItemDto> AllTrackersList
    {
        get => _allTrackersList;
        set
        {
            // ObservableCollection does not override Equals, so this compares references: a new
            // collection holding the same items still replaces the old one and raises the
            // notification.
            if (Equals(_allTrackersList, value))
            {
                return;
            }

            _allTrackersList = value;
            RaisePropertyChanged(nameof(AllTrackersList));
        }
    }

    public ICommand BackCommand { get; }

    public ICommand ChangeProtocolCommand { get; }

    /// <summary>
    /// Set only by the current-session tracker handler; ClearTrackersBinding leaves it unchanged.
    /// </summary>
    public int CurrentSessionBlockedTrackers
    {
        get => _currentSessionBlockedTrackers;
        set
        {
            if (_currentSessionBlockedTrackers == value)
            {
                return;
            }

            _currentSessionBlockedTrackers = value;
            RaisePropertyChanged(nameof(CurrentSessionBlockedTrackers));
        }
    }

    /// <summary>
    /// Computed in UpdateAllTrackersList from AllTimeBlockedTrackers and the time span of the
    /// tracker list, and reset to zero when trackers are cleared.
    /// </summary>
    public int DailyAverage
    {
        get => _dailyAverage;
        set
        {
            if (_dailyAverage == value)
            {
                return;
            }

            _dailyAverage = value;
            RaisePropertyChanged(nameof(DailyAverage));
        }
    }

    /// <summary>
    /// Sum of the Count values of every tracker entry that is not blocked.
    /// </summary>
    public int DetectedTrackersCount
    {
        get => _detectedTrackersCount;
        set
        {
            if (_detectedTrackersCount == value)
            {
                return;
            }

            _detectedTrackersCount = value;
            RaisePropertyChanged(nameof(DetectedTrackersCount));
        }
    }

    public ICommand DisableAtlasShieldBlockingCommand { get; }

    public ICommand EnableAtlasShieldBlockingCommand { get; }

    public ICommand GoToInfoViewCommand { get; }

    /// <summary>
    /// True while a modal dialog is open or a VPN connect or reconnect is running.
    /// </summary>
    public bool GrayOut
    {
        get => _grayOut;
        set
        {
            if (_grayOut == value)
            {
                return;
            }

            _grayOut = value;
            RaisePropertyChanged(nameof(GrayOut));
        }
    }

    public bool IsAtlasShieldEnabled
    {
        get => _isAtlasShieldEnabled;
        set
        {
            if (_isAtlasShieldEnabled == value)
            {
                return;
            }

            _isAtlasShieldEnabled = value;
            RaisePropertyChanged(nameof(IsAtlasShieldEnabled));
        }
    }

    public bool IsBlockingEnabled
    {
        get => _isBlockingEnabled;
        set
        {
            if (_isBlockingEnabled == value)
            {
                return;
            }

            _isBlockingEnabled = value;
            RaisePropertyChanged(nameof(IsBlockingEnabled));
        }
    }

    /// <summary>
    /// Read from user details on load and on UserDetailsChanged; EnableAtlasShieldBlocking checks
    /// it to send free users to the upgrade dialog instead.
    /// </summary>
    public bool IsFreeUser
    {
        get => _isFreeUser;
        set
        {
            if (_isFreeUser == value)
            {
                return;
            }

            _isFreeUser = value;
            RaisePropertyChanged(nameof(IsFreeUser));
        }
    }

    public bool IsTrackersExist
    {
        get => _isTrackersExist;
        set
        {
            if (_isTrackersExist == value)
            {
                return;
            }

            _isTrackersExist = value;
            RaisePropertyChanged(nameof(IsTrackersExist));
        }
    }

    /// <summary>
    /// Recomputed from the connection manager on each load; between loads only VpnConnectedMessage
    /// changes it, and that always sets it to true.
    /// </summary>
    public bool IsVpnConnected
    {
        get => _isVpnConnected;
        set
        {
            if (_isVpnConnected == value)
            {
                return;
            }

            _isVpnConnected = value;
            RaisePropertyChanged(nameof(IsVpnConnected));
        }
    }

    /// <summary>
    /// True for every protocol type except IKEv2.
    /// </summary>
    public bool IsWireGuardProtocolSelected
    {
        get => _isWireGuardProtocolSelected;
        set
        {
            if (_isWireGuardProtocolSelected == value)
            {
                return;
            }

            _isWireGuardProtocolSelected = value;
            RaisePropertyChanged(nameof(IsWireGuardProtocolSelected));
        }
    }

    public ICommand OpenClearTrackersDialogCommand { get; }

    public ICommand TurnOnAtlasShieldCommand { get; }

    public ICommand TurnOnVpnCommand { get; }

    public async Task HandleAsync(UserDetailsChanged message)
    {
        // A free account forces blocking off locally and sends the matching setting command. A
        // paid account leaves IsBlockingEnabled as it is.
        if (message.UserDetails.GroupType == UserGroupType.Free)
        {
            IsBlockingEnabled = false;
            IsFreeUser = true;
            await _messageBus.HandleAsync(new ChangeAtlasShieldBlockingSettingCommand(IsBlockingEnabled));
        }
        else
        {
            IsFreeUser = false;
        }
    }

    /// <summary>
    /// Example: entries blocked with count 13, unblocked with 2, and blocked with 7 give
    /// AllTimeBlockedTrackers 20, DetectedTrackersCount 2 and IsTrackersExist true. The totals must
    /// be set before the list update, because DailyAverage divides AllTimeBlockedTrackers.
    /// </summary>
    public async Task HandleAsync(TrackersReceivedMessage message)
    {
        IsTrackersExist = message.Trackers.Count > 0;

        AllTimeBlockedTrackers = message.Trackers.Where(s => s.IsBlocked).Sum(s => s.Count);
        DetectedTrackersCount = message.Trackers.Where(s => !s.IsBlocked).Sum(s => s.Count);

        await UpdateAllTrackersList(message.Trackers.ToArray());
    }

    /// <summary>
    /// Resets the counts, the flag and the list in place, without waiting for a new tracker list to
    /// arrive.
    /// </summary>
    public Task HandleAsync(TrackersClearedMessage message)
    {
        ClearTrackersBinding();
        return Task.CompletedTask;
    }

    public Task HandleAsync(AtlasShieldBlockingSettingChangedMessage message)
    {
        IsBlockingEnabled = message.IsBlockingEnabled;
        return Task.CompletedTask;
    }

    public Task HandleAsync(AtlasShieldEnabledSettingChangedMessage message)
    {
        IsAtlasShieldEnabled = message.IsShieldEnabled;
        return Task.CompletedTask;
    }

    public Task HandleAsync(VpnConnectedMessage message)
    {
        IsVpnConnected = true;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Counts only blocked entries of the current session; unblocked entries are ignored.
    /// </summary>
    public Task HandleAsync(CurrentSessionTrackersReceivedMessage message)
    {
        CurrentSessionBlockedTrackers = message.Trackers.Where(s => s.IsBlocked).Sum(s => s.Count);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Only sends the tracker request and reports success whatever the outcome. The counts change
    /// later, when a tracker message reaches a handler.
    /// </summary>
    public override async Task<bool> Initialize()
    {
        await _messageBus.HandleAsync(new GetTrackersCommand());
        return true;
    }

    public override async Task<bool> LoadContentAsync()
    {
        // Analytics are recorded on the thread pool and not awaited, so a slow or failing
        // analytics call does not hold up loading.
        _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("shield_view")));

        IsVpnConnected = _vpnConnectionManager.CheckForActiveConnection();
        IsWireGuardProtocolSelected = _settingsService.VpnProtocolType != VpnProtocolTypeEnum.IKEv2;
        var userDetails = await _userDetailsQueryService.GetUserDetailsAsync(cancellationToken: CancellationToken.None);
        if (userDetails is null)
        {
            // Returning here skips both setting IsFreeUser and requesting trackers.
            return false;
        }

        IsFreeUser = userDetails.GroupType == UserGroupType.Free;

        // The tracker request goes through the dispatcher at Background priority and is awaited
        // before the method reports success.
        await _dispatcher.InvokeAsync(async () => await LoadTrackersAsync(), DispatcherPriority.Background);
        return true;
    }

    #endregion

    #region Sync Commands

    /// <summary>
    /// Switches to the settings view first, then asks it to show protocols; the analytics event
    /// fires only after both messages have been published.
    /// </summary>
    private async Task ChangeProtocol()
    {
        await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.SettingsViewModel));

        await _messageBus.PublishAsync(new NavigateToProtocolsMessage());

        _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("switchtowireguard_view_proceed")));
    }

    /// <summary>
    /// The null-conditional is needed because the list stays null until the first tracker list
    /// arrives. Clearing in place keeps the same collection instance bound.
    /// </summary>
    private void ClearTrackersBinding()
    {
        AllTimeBlockedTrackers = 0;
        DetectedTrackersCount = 0;
        IsTrackersExist = false;
        DailyAverage = 0;
        AllTrackersList?.Clear();
    }

    /// <summary>
    /// GrayOut and the busy state wrap the published connect or disconnect request and are reset
    /// once it has been awaited.
    /// </summary>
    private async Task ConnectToVpn()
    {
        GrayOut = true;
        await _busyStateService.SetBusyStateAsync();
        await _messageBus.PublishAsync(new ConnectDisconnectVpn());
        await _busyStateService.ResetBusyStateAsync();
        GrayOut = false;
    }

    /// <summary>
    /// Does nothing unless a connection is active and blocking is currently on; the confirmation
    /// dialog decides whether blocking really stops.
    /// </summary>
    private async Task DisableAtlasShieldBlocking()
    {
        if (_vpnConnectionManager.CheckForActiveConnection() && IsBlockingEnabled)
        {
            await ShowProtectedInformationDialog();
        }
    }

    /// <summary>
    /// Free users only get the upgrade dialog and the method returns. Paid users get the reconnect
    /// dialog only when a connection is active; with none, nothing happens.
    /// </summary>
    private async Task EnableAtlasShieldBlocking()
    {
        if (IsFreeUser)
        {
            _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("shield_upgrade_view")));

            await _messageBus.PublishAsync(new OpenUpgradeDialogMessage());
            return;
        }

        if (_vpnConnectionManager.CheckForActiveConnection())
        {
            await ShowReconnectConfirmationDialog();
        }
    }

    private async Task GoBackToAssistantView()
    {
        await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.AssistantViewModel));
    }

    /// <summary>
    /// Shows the info dialog at once on the calling thread and ignores its result, unlike
    /// ShowDialog, which goes through the dispatcher.
    /// </summary>
    private void GoToInfoView()
    {
        ShowMessageDialog(_viewModelLocator.GetViewModel<IAtlasShieldInfoViewModel>());
    }

    /// <summary>
    /// Trackers are cleared only when the dialog returns true; cancel or a closed dialog leaves
    /// them untouched.
    /// </summary>
    private async Task OpenClearTrackersDialog()
    {
        if (!await ShowDialog(ShowClearTrackersDialog()))
        {
            return;
        }

        await _messageBus.HandleAsync(new ClearTrackersCommand());
    }

    private async Task OpenSettingsView()
    {
        await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.SettingsViewModel));
        await _messageBus.PublishAsync(new NavigateToSettingsSecurityTabMessage());
    }

    /// <summary>
    /// Same wrapping as ConnectToVpn, but sends a reconnect command through HandleAsync rather than
    /// publishing a message.
    /// </summary>
    private async Task ReconnectVpn()
    {
        GrayOut = true;
        await _busyStateService.SetBusyStateAsync();
        await _messageBus.HandleAsync(new ReconnectVpnCommand());
        await _busyStateService.ResetBusyStateAsync();
        GrayOut = false;
    }

    /// <summary>
    /// Only builds and configures a fresh dialog model from the locator; ShowDialog is what
    /// displays it.
    /// </summary>
    private IConfirmationDialogViewModel ShowClearTrackersDialog()
    {
        var dialog = _viewModelLocator.GetViewModel<IConfirmationDialogViewModel>();
        dialog.Title = Resources.Properties.Resources.TidyingUp;
        dialog.ConfirmationButtonContent = Resources.Properties.Resources.DeleteData;
        dialog.CancelButtonContent = Resources.Properties.Resources.Cancel;
        dialog.Description = Resources.Properties.Resources.ClearTrackersDescription;
        dialog.DialogImage = ConfirmationDialogImage.TidyingUp;

        return dialog;
    }

    /// <summary>
    /// Shows the dialog at ApplicationIdle priority and copies its answer out through the captured
    /// variable; a null result counts as false.
    /// </summary>
    private async Task<bool> ShowDialog(IModalDialogViewModel viewModel)
    {
        var result = false;
        await _dispatcher.InvokeAsync(() =>
        {
            GrayOut = true;
            result = _dialogService.ShowDialog(this, viewModel) ?? false;
            GrayOut = false;
        }, DispatcherPriority.ApplicationIdle);
        return result;
    }

    private void ShowMessageDialog(IModalDialogViewModel viewModel)
    {
        GrayOut = true;
        _dialogService.ShowDialog(this, viewModel);
        GrayOut = false;
    }

    /// <summary>
    /// The callback awaits the setting command with false before reconnecting, so the setting is
    /// saved before the reconnect starts.
    /// </summary>
    private async Task ShowProtectedInformationDialog()
    {
        await _messageBus.PublishAsync(new ShowConfirmationDialog
        {
            DialogTitle = Resources.Properties.Resources.JustMakingSure,
            ConfirmationButtonContent = Resources.Properties.Resources.StayProtected,
            CancelButtonContent = Resources.Properties.Resources.StopBlocking,
            InvertedButtons = true,
            Description = Resources.Properties.Resources.AtlasShieldBlockingDisableConfirmationDescription,
            DialogImage = ConfirmationDialogImage.ShieldDisableBlockingConfirmation,
            PrimaryButtonCallback = async () =>
            {
                _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("shield_off")));

                await _messageBus.HandleAsync(new ChangeAtlasShieldBlockingSettingCommand(false));
                await ReconnectVpn();
            }
        });
    }

    /// <summary>
    /// Same flow as the disable dialog, but the callback sends true, and the buttons are not
    /// inverted.
    /// </summary>
    private async Task ShowReconnectConfirmationDialog()
    {
        await _messageBus.PublishAsync(new ShowConfirmationDialog
        {
            DialogTitle = Resources.Properties.Resources.AlmostThere,
            Description = Resources.Properties.Resources.EnableAtlasShieldByReconnectingVPN,
            ConfirmationButtonContent = Resources.Properties.Resources.Reconnect,
            CancelButtonContent = Resources.Properties.Resources.Cancel,
            DialogImage = ConfirmationDialogImage.Reconnect,
            PrimaryButtonCallback = async () =>
            {
                _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("shield_on")));
                await _messageBus.HandleAsync(new ChangeAtlasShieldBlockingSettingCommand(true));
                await ReconnectVpn();
            }
        });
    }

    #endregion

    #region Async Commands

    /// <summary>
    /// Only sends the tracker request through the bus; the results come back through the tracker
    /// message handlers.
    /// </summary>
    private async Task LoadTrackersAsync()
    {
        await _messageBus.HandleAsync(new GetTrackersCommand());
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// LastSeen is a Unix timestamp. If DefaultThreadCurrentCulture was never set it is null, and
    /// ToString then formats with the thread's current culture.
    /// </summary>
    private TrackerItemDto ToTrackerItemDto(Trackers trackers)
    {
        return new TrackerItemDto()
        {
            Count = trackers.Count,
            DateTime = _dateTimeProvider.UnixTimeStampToDateTime(trackers.LastSeen).ToString(CultureInfo.DefaultThreadCurrentCulture),
            DomainName = trackers.DomainName,
            IsBlocked = trackers.IsBlocked
        };
    }

    private Task UpdateAllTrackersList(IReadOnlyCollection<Trackers> trackerList)
    {
        // Newest first, by the timestamp: the culture-formatted DateTime text does not sort by date.
        List<TrackerItemDto> sortedTrackers = trackerList.OrderByDescending(s => s.LastSeen).Select(ToTrackerItemDto).ToList();

        // A new collection is built each time, so the reference check in the setter always raises
        // the change notification.
        AllTrackersList = new ObservableCollection<TrackerItemDto>(sortedTrackers);

        // Stops before MinBy and MaxBy can return null for an empty list.
        if (trackerList.Count == 0)
        {
            DailyAverage = 0;
            return Task.CompletedTask;
        }

        // first and last are the entries with the oldest and newest LastSeen, which mark the span
        // used for the average.
        var first = trackerList.MinBy(s => s.LastSeen)!;
        var last = trackerList.MaxBy(s => s.LastSeen)!;
        var startDate = _dateTimeProvider.UnixTimeStampToDateTime(first.LastSeen);
        var endDate = _dateTimeProvider.UnixTimeStampToDateTime(last.LastSeen);

        // Math.Round rounds halves to even. Example: a span of 3.5 days rounds to 4, and 20
        // blocked trackers give 20 / 4 = 5 by integer division. A span under half a day rounds to
        // 0, so the average becomes the full total.
        var totalDays = (int)Math.Round((endDate - startDate).TotalDays);
        DailyAverage = totalDays > 0 ? AllTimeBlockedTrackers / totalDays : AllTimeBlockedTrackers;

        return Task.CompletedTask;
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// Backing fields for the properties above; _allTrackersList stays null until the first tracker
    /// list arrives, except when the sample-data constructor is used.
    /// </summary>
    private int _allTimeBlockedTrackers;
    private ObservableCollection<TrackerItemDto> _allTrackersList;
    private int _currentSessionBlockedTrackers;
    private int _dailyAverage;
    private int _detectedTrackersCount;
    private bool _grayOut;
    private bool _isAtlasShieldEnabled;
    private bool _isBlockingEnabled;
    private bool _isFreeUser;
    private bool _isTrackersExist;
    private bool _isVpnConnected;
    private bool _isWireGuardProtocolSelected;

    #endregion
}
