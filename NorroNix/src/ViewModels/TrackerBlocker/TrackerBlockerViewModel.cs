/*
 * Drives the tracker blocker screen. It loads tracker records from the shield service, totals
 * blocked and detected hits, and fills AllTrackersList for binding. Turning blocking on or off
 * goes through a premium check and, while a VPN connection is active, a confirmation dialog and a
 * reconnect, and the choice is saved in settings. Every modal dialog goes through ShowDialog,
 * which runs it on the dispatcher and grays the screen while it is open. IsAllTrackerEnabled is
 * shared state: the two sort commands set it, and UpdateAllTrackersList reads it to pick the order
 * on each reload.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.Dto;
using NorroNix.Extensions;
using NorroNix.Resources.Properties;
using NorroNix.Dispatcher;
using NorroNix.Navigation;
using NorroNix.Services;
using NorroNix.ViewModels.Contracts;
using NorroNix.ViewModels.Contracts.AtlasShield;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MvvmDialogs;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

namespace NorroNix.ViewModels.TrackerBlocker;

/// <summary>
/// Screen that lists trackers from IAtlasShieldService and toggles blocking. It also listens for
/// UserDetailsChanged so that a downgrade to Free turns blocking off.
/// </summary>
public class TrackerBlockerViewModel : ViewModelBase, IMessageHandler<UserDetailsChanged>
{
    private readonly IAnalyticsService _analyticsService;
    private readonly IBusyStateService _busyStateService;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IDialogService _dialogService;
    private readonly IDispatcher _dispatcher;
    private readonly IMessageBus _messageBus;
    private readonly ISettingsService _settingsService;
    private readonly IAtlasShieldService _trackerBlockerService;
    private readonly IUserDetailsQueryService _userDetailsQueryService;
    private readonly IViewModelLocator _viewModelLocator;
    private readonly IVpnConnectionManager _vpnConnectionManager;

    private int _blockedTrackersCount;

    private int _detectedTrackersCount;

    /// <summary>
    /// True only while ShowDialog has a modal dialog open.
    /// </summary>
    private bool _grayOut;

    /// <summary>
    /// True means the list is ordered by hit Count (set by ShowMostCommonTrackersList), false means
    /// it is ordered by last-seen time (set by ShowAllTrackersList).
    /// </summary>
    private bool _isAllTrackerEnabled;

    private bool _isBlockedTrackersExists;

    private bool _isBlockingEnabled;

    private bool _isPopupOpen;

    private bool _isTrackersExist;

    private bool _isVpnConnected;

    /// <summary>
    /// Holds either only blocked or only unblocked trackers, never both; LoadTrackersAsync chooses
    /// the group.
    /// </summary>
    public ObservableCollection<TrackerItemDto> AllTrackersList { get; set; } = new();

    public TrackerBlockerViewModel(
        IMessageBus messageBus,
        IUserDetailsQueryService userDetailsQueryService,
        IDialogService dialogService,
        IViewModelLocator viewModelLocator,
        IVpnConnectionManager vpnConnectionManager,
        ISettingsService settingsService,
        IDispatcher dispatcher,
        IAtlasShieldService trackerBlockerService,
        IBusyStateService busyStateService,
        IDateTimeProvider dateTimeProvider,
        IAnalyticsService analyticsService)
    {
        _messageBus = messageBus;
        _userDetailsQueryService = userDetailsQueryService;
        _dialogService = dialogService;
        _viewModelLocator = viewModelLocator;
        _vpnConnectionManager = vpnConnectionManager;
        _settingsService = settingsService;
        _dispatcher = dispatcher;
        _trackerBlockerService = trackerBlockerService;
        _busyStateService = busyStateService;
        _dateTimeProvider = dateTimeProvider;
        _analyticsService = analyticsService;

        ShowAllTrackersCommand = new RelayCommand(async () => await ShowAllTrackersList());
        ShowMostCommonTrackersCommand = new RelayCommand(async () => await ShowMostCommonTrackersList());
        ChangeBlockTrackersCommand = new RelayCommand(async () => await ChangeBlockTrackersSetting());
        BackCommand = new RelayCommand(async () => await GoBackToAssistantView());
        GoToInfoViewCommand = new RelayCommand(async () => await GoToInfoView());
        GoHomeCommand = new RelayCommand(async () => await GoToHomeView());
        ClearTrackerDataCommand = new RelayCommand(async () => await ClearTrackerBlockerData());
        CloseTrackerBlockerOptionsCommand = new RelayCommand(() => OpenTrackerBlockerOptions(false));
        // OpenTrackersDialog is started through Task.Run, so it begins on a thread-pool thread;
        // the dialog itself reaches the UI thread through the dispatcher in ShowDialog.
        OpenTrackersDialogCommand = new RelayCommand<TrackerItemDto>(param => Task.Run(() => OpenTrackersDialog(param)));
        OpenTrackerBlockerOptionsCommand = new RelayCommand(() => OpenTrackerBlockerOptions(true));

        // Seeded from saved settings so the toggle shows the stored state before any trackers
        // load.
        IsBlockingEnabled = _settingsService.IsAtlasShieldBlockingEnabled;

        // Registers this instance so the bus calls HandleAsync when user details change.
        messageBus.Subscribe<UserDetailsChanged>(this);
    }

    public ICommand BackCommand { get; }

    public int BlockedTrackersCount
    {
        get => _blockedTrackersCount;
        set => Set(ref _blockedTrackersCount, value);
    }

    public ICommand ChangeBlockTrackersCommand { get; }
    public ICommand ClearTrackerDataCommand { get; }

    public ICommand CloseTrackerBlockerOptionsCommand { get; }

    public int DetectedTrackersCount
    {
        get => _detectedTrackersCount;
        set => Set(ref _detectedTrackersCount, value);
    }

    public ICommand GoHomeCommand { get; }

    public ICommand GoToInfoViewCommand { get; }

    public bool GrayOut
    {
        get => _grayOut;
        set => Set(ref _grayOut, value);
    }

    public bool IsAllTrackerEnabled
    {
        get => _isAllTrackerEnabled;
        set => Set(ref _isAllTrackerEnabled, value);
    }

    public bool IsBlockedTrackersExists
    {
        get => _isBlockedTrackersExists;
        set => Set(ref _isBlockedTrackersExists, value);
    }

    public bool IsBlockingEnabled
    {
        get => _isBlockingEnabled;
        set => Set(ref _isBlockingEnabled, value);
    }

    public bool IsPopupOpen
    {
        get => _isPopupOpen;
        set => Set(ref _isPopupOpen, value);
    }

    public bool IsTrackersExist
    {
        get => _isTrackersExist;
        set => Set(ref _isTrackersExist, value);
    }

    public bool IsVpnConnected
    {
        get => _isVpnConnected;
        set => Set(ref _isVpnConnected, value);
    }

    public ICommand OpenTrackerBlockerOptionsCommand { get; }

    public ICommand OpenTrackersDialogCommand { get; }

    public ICommand ShowAllTrackersCommand { get; }

    public ICommand ShowMostCommonTrackersCommand { get; }

    public async Task HandleAsync(UserDetailsChanged message)
    {
        // Only the Free group turns blocking off and saves that; any other group type leaves the
        // setting unchanged.
        if (message.UserDetails.GroupType == UserGroupType.Free)
        {
            IsBlockingEnabled = false;
            await _settingsService.SetIsAtlasShieldBlockingEnabled(IsBlockingEnabled);
        }
    }

    public async Task<bool> LoadContentAsync()
    {
        IsVpnConnected = _vpnConnectionManager.CheckForActiveConnection();
        // With no active connection nothing is loaded and false is returned, so the counts and
        // list keep their previous values.
        if (!IsVpnConnected)
        {
            return false;
        }

        // Loading is queued on the dispatcher at Background priority because LoadTrackersAsync
        // changes bound properties and the bound collection.
        await _dispatcher.InvokeAsync(async () => await LoadTrackersAsync(), DispatcherPriority.Background);

        return true;
    }

    private async Task ChangeBlockTrackersSetting()
    {
        // IsBlockingEnabled already holds the requested state when this runs, and each branch
        // either saves it or reverts it. Turning blocking on requires Premium: for any other group
        // it is reverted to off, saved, the premium dialog is shown, and the method returns early.
        if (IsBlockingEnabled)
        {
            var userDetails = await _userDetailsQueryService.GetUserDetailsAsync(CancellationToken.None);
            if (userDetails.GroupType != UserGroupType.Premium)
            {
                IsBlockingEnabled = false;
                await _settingsService.SetIsAtlasShieldBlockingEnabled(IsBlockingEnabled);
                await ShowDialog(ShowPremiumDialog());
                return;
            }
        }

        // With an active connection, turning blocking on asks to reconnect: accepting saves the
        // value and reconnects, cancelling reverts it to off. With no active connection neither
        // branch runs, and the value is only saved at the end.
        if (_vpnConnectionManager.CheckForActiveConnection() && IsBlockingEnabled)
        {
            var dialogResult = await ShowDialog(ShowReconnectConfirmationDialog());

            if (dialogResult)
            {
                await _settingsService.SetIsAtlasShieldBlockingEnabled(IsBlockingEnabled);
                await ReconnectVpn();
            }
            else
            {
                IsBlockingEnabled = false;
            }
        }
        else if (_vpnConnectionManager.CheckForActiveConnection() && !IsBlockingEnabled)
        {
            // In this dialog the confirm button keeps protection on. A true result sets blocking
            // back to on; a false result (disable) saves off and reconnects.
            var dialogResult = await ShowDialog(ShowConfirmationDialog());

            if (!dialogResult)
            {
                await _settingsService.SetIsAtlasShieldBlockingEnabled(IsBlockingEnabled);
                await ReconnectVpn();
            }
            else
            {
                IsBlockingEnabled = true;
            }
        }

        // Every path that reaches this line saves the current value, including a reverted one;
        // after a reconnect the same value is written a second time.
        await _settingsService.SetIsAtlasShieldBlockingEnabled(IsBlockingEnabled);
    }

    private async Task ClearTrackerBlockerData()
    {
        // The service data is cleared first, then the counts, flags and list are reset to the
        // empty state, and the options popup is closed.
        await _trackerBlockerService.ClearDataAsync();
        ClearTrackersBinding();
        CloseTrackerBlockerOptions();
    }

    private void ClearTrackersBinding()
    {
        BlockedTrackersCount = 0;
        DetectedTrackersCount = 0;
        IsTrackersExist = false;
        IsBlockedTrackersExists = false;
        AllTrackersList.Clear();
    }

    private void CloseTrackerBlockerOptions()
    {
        IsPopupOpen = false;
    }

    private async Task GoBackToAssistantView()
    {
        await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.AssistantViewModel));
    }

    private async Task GoToHomeView()
    {
        var userDetails = await _userDetailsQueryService.GetUserDetailsAsync(CancellationToken.None);
        if (userDetails.GroupType == UserGroupType.Premium)
        {
            await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.PremiumHomeViewModel));
        }
        else
        {
            await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.FreeHomeViewModel));
        }
    }

    private async Task GoToInfoView()
    {
        await ShowDialog(_viewModelLocator.GetViewModel<IAtlasShieldInfoViewModel>());
    }

    private async Task LoadTrackersAsync()
    {
        // When the protocol is WireGuard, a dialog is shown instead of loading trackers. Either
        // answer records an analytics event and returns without touching tracker state; confirming
        // also navigates to the settings screen.
        if (_settingsService.VpnProtocolType == VpnProtocolTypeEnum.WireGuard)
        {
            var confirmation = await ShowDialog(ShowSwitchToWireGuardViewModel());
            if (confirmation)
            {
                await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.SettingsViewModel));
                await _analyticsService.RecordEvent(new AnalyticsEvent("switchtowireguard_view_proceed"));
            }
            else
            {
                await _analyticsService.RecordEvent(new AnalyticsEvent("switchtowireguard_view_back"));
            }

            return;
        }

        var trackerList = await _trackerBlockerService.GetTrackersAsync();
        // A null or empty result returns before any bound value is touched, so the previous counts
        // and list stay as they were; for the same reason IsTrackersExist below is always set
        // true.
        if (trackerList == null || trackerList.Count == 0)
        {
            return;
        }

        // Blocking state is re-read from settings so the toggle and the blocked badge agree with
        // what is stored.
        IsBlockingEnabled = _settingsService.IsAtlasShieldBlockingEnabled;
        IsTrackersExist = trackerList.Count > 0;
        // This is true only if at least one tracker is blocked and blocking is enabled.
        IsBlockedTrackersExists = trackerList.Any(s => s.IsBlocked) && IsBlockingEnabled;
        // The totals sum hit counts, not trackers: A blocked with 3 hits, B blocked with 2 and C
        // unblocked with 4 give Blocked 5 and Detected 4.
        BlockedTrackersCount = trackerList.Where(s => s.IsBlocked).Sum(s => s.Count);
        DetectedTrackersCount = trackerList.Where(s => !s.IsBlocked).Sum(s => s.Count);

        // With blocked trackers present the list shows only those; otherwise it shows the
        // unblocked ones.
        trackerList = IsBlockedTrackersExists
            ? trackerList.Where(s => s.IsBlocked).ToList()
            : trackerList.Where(s => !s.IsBlocked).ToList();

        await UpdateAllTrackersList(AllTrackersList, trackerList);
    }

    private Task OpenTrackerBlockerOptions(bool isOpen = true)
    {
        // An assignment expression yields the assigned value, so the task's result equals the new
        // popup state; both popup commands ignore the task.
        return Task.FromResult(IsPopupOpen = isOpen);
    }

    private async Task OpenTrackersDialog(TrackerItemDto trackerDto)
    {
        var trackerDialog = _viewModelLocator.GetViewModel<IDetectedTrackersDialogViewModel>();
        // The row's blocked flag, time text and domain are copied onto a fresh dialog view model
        // before it is shown.
        trackerDialog.IsTrackerBlocked = trackerDto.IsBlocked;
        trackerDialog.Date = trackerDto.DateTime.ToString(CultureInfo.InvariantCulture);
        trackerDialog.HostnameText = trackerDto.DomainName;
        await ShowDialog(trackerDialog);
    }

    private async Task ReconnectVpn()
    {
        // The busy state wraps the reconnect command, so the screen shows busy until the bus
        // handler returns.
        await _busyStateService.SetBusyStateAsync();
        await _messageBus.HandleAsync(new ReconnectVpnCommand());
        await _busyStateService.ResetBusyStateAsync();
    }

    private async Task ShowAllTrackersList()
    {
        // False selects last-seen ordering, and UpdateAllTrackersList keeps that order on the next
        // reload.
        IsAllTrackerEnabled = false;
        await _busyStateService.SetBusyStateAsync();
        // ConfigureAwait(false) lets ResetBusyStateAsync run on whatever thread completes the
        // dispatcher call, not necessarily the UI thread.
        await _dispatcher
            .InvokeAsync(
                async () => await AllTrackersList.SortDescending(s => s.DateTime),
                DispatcherPriority.Background)
            .ConfigureAwait(false);
        await _busyStateService.ResetBusyStateAsync();
    }

    private IConfirmationDialogViewModel ShowConfirmationDialog()
    {
        var confirmationDialog = _viewModelLocator.GetViewModel<IConfirmationDialogViewModel>();
        confirmationDialog.Title = Resources.Properties.Resources.JustMakingSure;
        confirmationDialog.ConfirmationButtonContent = Resources.Properties.Resources.StayProtected;
        confirmationDialog.CancelButtonContent = Resources.Properties.Resources.DisableCapital;
        confirmationDialog.Description = Resources.Properties.Resources.TrackerBlockerConfirmationDescription;
        confirmationDialog.DialogImage = ConfirmationDialogImage.ShieldDisableBlockingConfirmation;
        return confirmationDialog;
    }

    /// <summary>
    /// The dialog runs on the dispatcher at ApplicationIdle priority with GrayOut raised around it.
    /// The dialog service returns a nullable bool, and a null result (closed without an answer)
    /// counts as false. The result is captured in the closure and read after the dispatcher call
    /// has been awaited.
    /// </summary>
    private async Task<bool> ShowDialog(IModalDialogViewModel viewModel)
    {
        var result = false;
        await _dispatcher.InvokeAsync(
            () =>
            {
                GrayOut = true;
                result = _dialogService.ShowDialog(this, viewModel).GetValueOrDefault();
                GrayOut = false;
            },
            DispatcherPriority.ApplicationIdle);

        return result;
    }

    private async Task ShowMostCommonTrackersList()
    {
        // True selects count ordering, and UpdateAllTrackersList keeps that order on the next
        // reload.
        IsAllTrackerEnabled = true;
        await _busyStateService.SetBusyStateAsync();
        await _dispatcher
            .InvokeAsync(
                async () => await AllTrackersList.SortDescending(s => s.Count),
                DispatcherPriority.Background)
            .ConfigureAwait(false);
        await _busyStateService.ResetBusyStateAsync();
    }

    private IModalDialogViewModel ShowPremiumDialog()
    {
        // The premium dialog gets a purchase link, a description and an analytics label; the
        // caller returns right after it closes.
        var premiumContentDialogViewModel = _viewModelLocator.GetViewModel<IPremiumContentDialogViewModel>();
        premiumContentDialogViewModel.Url = "https://vpn-provider.example/get?utm_campaign=windows&utm_term=tracker_blocker";
        premiumContentDialogViewModel.Description = Resources.Properties.Resources.PremiumContentAheadDescription;
        premiumContentDialogViewModel.AnalyticsEvent = "Tracker Blocker";
        return premiumContentDialogViewModel;
    }

    private IConfirmationDialogViewModel ShowReconnectConfirmationDialog()
    {
        var confirmationDialog = _viewModelLocator.GetViewModel<IConfirmationDialogViewModel>();
        confirmationDialog.Title = Resources.Properties.Resources.AlmostThere;
        confirmationDialog.Description = Resources.Properties.Resources.EnableTrackerBlocker;
        confirmationDialog.ConfirmationButtonContent = Resources.Properties.Resources.Reconnect;
        confirmationDialog.CancelButtonContent = Resources.Properties.Resources.Cancel;
        confirmationDialog.DialogImage = ConfirmationDialogImage.Reconnect;
        return confirmationDialog;
    }

    private IModalDialogViewModel ShowSwitchToWireGuardViewModel()
    {
        var confirmationDialog = _viewModelLocator.GetViewModel<IConfirmationDialogViewModel>();
        confirmationDialog.Title = Resources.Properties.Resources.SwitchToWireGuard;
        confirmationDialog.Description = Resources.Properties.Resources.SwitchToWireGuardDescription;
        confirmationDialog.DialogImage = ConfirmationDialogImage.Reconnect;
        confirmationDialog.ConfirmationButtonContent = Resources.Properties.Resources.SwitchToWireGuardLowercase;
        confirmationDialog.CancelButtonContent = Resources.Properties.Resources.NotNow;

        return confirmationDialog;
    }

    private TrackerItemDto ToTrackerItemDto(Trackers tracker)
    {
        // Each row shares the screen's OpenTrackersDialogCommand so that clicking a row opens its
        // details. LastSeen is a Unix timestamp turned into fixed "yyyy-MM-dd HH:mm" text; because
        // the format is zero-padded and starts with the year, sorting this text also sorts by
        // time.
        return new TrackerItemDto
        {
            Count = tracker.Count,
            OpenTrackersDialogCommand = OpenTrackersDialogCommand,
            DateTime = _dateTimeProvider.UnixTimeStampToDateTime(tracker.LastSeen)
                .ToString(@"yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture),
            DomainName = tracker.DomainName,
            IsBlocked = tracker.IsBlocked
        };
    }

    private async Task UpdateAllTrackersList(ObservableCollection<TrackerItemDto> allTrackersList, IEnumerable<Trackers> trackerList)
    {
        // The order follows the last sort command. Dates are compared as the formatted strings
        // built by ToTrackerItemDto.
        List<TrackerItemDto> trackerItemList = IsAllTrackerEnabled
            ? trackerList
                .Select(ToTrackerItemDto).ToList()
                .OrderByDescending(s => s.Count).ToList()
            : trackerList
                .Select(ToTrackerItemDto).ToList()
                .OrderByDescending(s => s.DateTime).ToList();

        // The collection is emptied first, so the reload replaces the list rather than appending
        // to it.
        allTrackersList.Clear();

        foreach (var item in trackerItemList)
        {
            // Items are added one at a time, each awaited through the dispatcher at Background
            // priority, so the bound collection is changed only on the dispatcher.
            await _dispatcher.InvokeAsync(() => allTrackersList.Add(item), DispatcherPriority.Background);
        }
    }
}
