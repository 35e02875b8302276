/*
 * Backs a tracker-protection screen that loads trackers only while a VPN connection is active,
 * lets the user turn the shield and tracker blocking on or off, and clears the tracker history.
 * Bound commands call private async methods. These ask the message bus for work (fetching or
 * clearing trackers, reconnecting, navigating), show modal dialogs through ShowDialog, and write
 * the two shield flags through the settings service. Tracker data arrives in
 * HandleAsync(TrackersReceivedMessage), which refreshes the counters and rebuilds AllTrackersList,
 * and HandleAsync(TrackersClearedMessage) empties them. Feature changes first pass
 * IsUserAllowedToUseSafeBrowse, which turns IKEv2 away, and a change made while connected needs
 * the user's consent to reconnect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using NorroNix.Dispatcher;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.Dto;
using NorroNix.Extensions;
using NorroNix.Navigation;
using NorroNix.Services;
using NorroNix.ViewModels.Contracts;
using NorroNix.ViewModels.Contracts.AtlasShield;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MvvmDialogs;
using Strings = NorroNix.Resources.Properties.Resources;

namespace NorroNix.ViewModels.SafeBrowse;

public class SafeBrowseViewModel : ViewModelBase, IMessageHandler<UserDetailsChanged>,
    IMessageHandler<TrackersReceivedMessage>, IMessageHandler<TrackersClearedMessage>
{
    /// <summary>
    /// Starts as an empty collection, so ClearTrackersBinding can call Clear before any trackers
    /// have arrived.
    /// </summary>
    private ObservableCollection<TrackerItemDto> _allTrackersList = new();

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

    private int _blockedTrackersCount;

    private int _detectedTrackersCount;

    private bool _grayOut;

    private bool _isAllTrackerEnabled;

    private bool _isBlockedTrackersExists;

    private bool _isBlockingEnabled;

    private bool _isOptionsOpened;

    private bool _isSafeBrowseEnabled;

    private bool _isTrackersCleared;

    private bool _isTrackersExist;
    private bool _isVpnConnected;

    public SafeBrowseViewModel(IMessageBus messageBus, IUserDetailsQueryService userDetailsQueryService,
        IDialogService dialogService, IViewModelLocator viewModelLocator,
        IVpnConnectionManager vpnConnectionManager, ISettingsService settingsService, IDispatcher dispatcher,
        IBusyStateService busyStateService, IDateTimeProvider
            dateTimeProvider, IAnalyticsService analyticsService)
    {
        _messageBus = messageBus;
        _userDetailsQueryService = userDetailsQueryService;
        _dialogService = dialogService;
        _viewModelLocator = viewModelLocator;
        _vpnConnectionManager = vpnConnectionManager;
        _settingsService = settingsService;
        _dispatcher = dispatcher;
        _busyStateService = busyStateService;
        _dateTimeProvider = dateTimeProvider;
        _analyticsService = analyticsService;

        // Each async method is wrapped in an async lambda, so the command returns to its caller as
        // soon as the method first yields.
        ShowAllTrackersCommand = new RelayCommand(async () => { await ShowAllTrackersList(); });
        ShowMostCommonTrackersCommand = new RelayCommand(async () => { await ShowMostCommonTrackersList(); });
        ChangeBlockTrackersCommand = new RelayCommand(async () => { await ChangeBlockTrackersSetting(); });
        BackCommand = new RelayCommand(async () => { await GoBackToAssistantView(); });
        GoToInfoViewCommand = new RelayCommand(async () => { await GoToInfoView(); });
        GoHomeCommand = new RelayCommand(async () => { await GoToHomeView(); });
        OpenCloseOptionsDialogCommand = new RelayCommand(OpenOptionsDialog);
        ChangeSafeBrowseEnabledCommand = new RelayCommand(async () => { await ChangeSafeBrowseEnabled(); });
        OpenClearTrackersDialogCommand = new RelayCommand(async () => { await OpenClearTrackersDialog(); });
        // The dialog is prepared on a thread-pool thread; ShowDialog then marshals the actual
        // display back through the dispatcher.
        OpenTrackersDialogCommand =
            new RelayCommand<TrackerItemDto>(param => { Task.Run(() => OpenTrackersDialog(param)); });

        // Both toggles are seeded from stored settings before subscribing, so the view starts with
        // the persisted state.
        IsBlockingEnabled = _settingsService.IsAtlasShieldBlockingEnabled;
        IsSafeBrowseEnabled = _settingsService.IsAtlasShieldEnabled;

        messageBus.Subscribe<UserDetailsChanged>(this);
        messageBus.Subscribe<TrackersReceivedMessage>(this);
        messageBus.Subscribe<TrackersClearedMessage>(this);
    }

    /// <summary>
    /// ObservableCollection does not override Equals, so this check compares references and every
    /// new collection from UpdateAllTrackersList raises a change.
    /// </summary>
    public ObservableCollection<TrackerItemDto> AllTrackersList
    {
        get => _allTrackersList;
        set
        {
            if (Equals(_allTrackersList, value))
            {
                return;
            }

            _allTrackersList = value;
            RaisePropertyChanged(nameof(AllTrackersList));
        }
    }

    public ICommand BackCommand { get; }

    public int BlockedTrackersCount
    {
        get => _blockedTrackersCount;
        set
        {
            if (_blockedTrackersCount == value)
            {
                return;
            }

            _blockedTrackersCount = value;
            RaisePropertyChanged(nameof(BlockedTrackersCount));
        }
    }

    public ICommand ChangeBlockTrackersCommand { get; }

    public ICommand ChangeSafeBrowseEnabledCommand { get; }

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

    public ICommand GoHomeCommand { get; }

    public ICommand GoToInfoViewCommand { get; }

    /// <summary>
    /// True only while ShowDialog has a modal dialog open, so the view can dim itself behind it.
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

    /// <summary>
    /// Set to true by ShowMostCommonTrackersList (order by Count) and to false by
    /// ShowAllTrackersList (order by date). UpdateAllTrackersList reads it to keep the chosen order
    /// when new data arrives.
    /// </summary>
    public bool IsAllTrackerEnabled
    {
        get => _isAllTrackerEnabled;
        set
        {
            if (_isAllTrackerEnabled == value)
            {
                return;
            }

            _isAllTrackerEnabled = value;
            RaisePropertyChanged(nameof(IsAllTrackerEnabled));
        }
    }

    public bool IsBlockedTrackersExists
    {
        get => _isBlockedTrackersExists;
        set
        {
            if (_isBlockedTrackersExists == value)
            {
                return;
            }

            _isBlockedTrackersExists = value;
            RaisePropertyChanged(nameof(IsBlockedTrackersExists));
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

    public bool IsOptionsOpened
    {
        get => _isOptionsOpened;
        set
        {
            if (_isOptionsOpened == value)
            {
                return;
            }

            _isOptionsOpened = value;
            RaisePropertyChanged(nameof(IsOptionsOpened));
        }
    }

    public bool IsSafeBrowseEnabled
    {
        get => _isSafeBrowseEnabled;
        set
        {
            if (_isSafeBrowseEnabled == value)
            {
                return;
            }

            _isSafeBrowseEnabled = value;
            RaisePropertyChanged(nameof(IsSafeBrowseEnabled));
        }
    }

    /// <summary>
    /// Set by the cleared message and reset to false by each navigation method when the user leaves
    /// the screen.
    /// </summary>
    public bool IsTrackersCleared
    {
        get => _isTrackersCleared;
        set
        {
            if (_isTrackersCleared == value)
            {
                return;
            }

            _isTrackersCleared = value;
            RaisePropertyChanged(nameof(IsTrackersCleared));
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

    public ICommand OpenClearTrackersDialogCommand { get; }

    public ICommand OpenCloseOptionsDialogCommand { get; }

    public ICommand OpenTrackersDialogCommand { get; }

    public ICommand ShowAllTrackersCommand { get; }

    public ICommand ShowMostCommonTrackersCommand { get; }

    /// <summary>
    /// A move to the Free group forces blocking off, both on screen and in stored settings. Other
    /// groups leave the setting untouched.
    /// </summary>
    public async Task HandleAsync(UserDetailsChanged message)
    {
        if (message.UserDetails.GroupType == UserGroupType.Free)
        {
            IsBlockingEnabled = false;
            await _settingsService.SetIsAtlasShieldBlockingEnabled(IsBlockingEnabled);
        }
    }

    public async Task HandleAsync(TrackersReceivedMessage message)
    {
        // The stored blocking flag is re-read first because IsBlockedTrackersExists below depends
        // on it.
        IsBlockingEnabled = _settingsService.IsAtlasShieldBlockingEnabled;
        IsTrackersExist = message.Trackers.Count > 0;
        // The non-short-circuit & evaluates both sides and yields true only if some tracker is
        // blocked and blocking is on.
        IsBlockedTrackersExists = message.Trackers.Any(s => s.IsBlocked) & IsBlockingEnabled;
        BlockedTrackersCount = message.Trackers.Where(s => s.IsBlocked).Sum(s => s.Count);

        DetectedTrackersCount =
            message.Trackers.Where(s => s.IsBlocked == false).Sum(s => s.Count);
        // Shows either blocked or unblocked trackers, never both. Example: A blocked with count 3,
        // B blocked with count 2, C unblocked with count 5. Blocked is 5 and detected is 5. With
        // blocking on, the list is A and B; with blocking off, it is C only.
        var trackers = IsBlockedTrackersExists
            ? message.Trackers.Where(s => s.IsBlocked).ToList()
            : message.Trackers.Where(s => s.IsBlocked == false).ToList();
        await UpdateAllTrackersList(trackers);
    }

    /// <summary>
    /// No async work is needed, so a completed task is returned.
    /// </summary>
    public Task HandleAsync(TrackersClearedMessage message)
    {
        IsTrackersCleared = true;
        ClearTrackersBinding();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns false and loads nothing when no VPN connection is active. Otherwise it queues
    /// LoadTrackersAsync at Background priority and returns true.
    /// </summary>
    public async Task<bool> LoadContentAsync()
    {
        IsVpnConnected = _vpnConnectionManager.CheckForActiveConnection();
        if (!IsVpnConnected)
        {
            return false;
        }

        await _dispatcher.InvokeAsync(async () => await LoadTrackersAsync(), DispatcherPriority.Background);

        return true;
    }

    private async Task LoadTrackersAsync()
    {
        // On IKEv2, the switch dialog is shown instead and no trackers are requested.
        if (!await IsUserAllowedToUseSafeBrowse())
        {
            return;
        }

        await _messageBus.HandleAsync(new GetTrackersCommand());
    }

    /// <summary>
    /// IsBlockingEnabled is read as the state to apply. Enabling while connected needs the
    /// reconnect confirmation. Disabling while connected needs the user to choose the cancel button
    /// of the stay-protected dialog. Otherwise the flag is rolled back. Every path past the first
    /// two checks also switches the shield itself on.
    /// </summary>
    private async Task ChangeBlockTrackersSetting()
    {
        if (!await IsUserAllowedToUseSafeBrowse())
        {
            // Blocked by the protocol check, the toggle is reset on screen only; the stored
            // setting is not written on this path.
            IsBlockingEnabled = false;
            return;
        }

        if (IsBlockingEnabled)
        {
            var userDetails = await _userDetailsQueryService.GetUserDetailsAsync();
            // A non-Premium user who tries to enable blocking has it reset, stored as off and is
            // shown the premium prompt. Free and any other non-Premium group are treated alike.
            if (userDetails.GroupType != UserGroupType.Premium)
            {
                IsBlockingEnabled = false;
                await _settingsService.SetIsAtlasShieldBlockingEnabled(IsBlockingEnabled);
                await ShowDialog(ShowPremiumDialog());
                return;
            }
        }

        if (_vpnConnectionManager.CheckForActiveConnection() && IsBlockingEnabled)
        {
            if (await ShowDialog(ShowReconnectConfirmationDialog()))
            {
                await _settingsService.SetIsAtlasShieldBlockingEnabled(IsBlockingEnabled);
                await ReconnectVpn();
            }
            else
            {
                // Declining the reconnect rolls the flag back, and that value is then stored at
                // the end of the method.
                IsBlockingEnabled = false;
            }
        }
        else if (_vpnConnectionManager.CheckForActiveConnection() && !IsBlockingEnabled)
        {
            // The confirm button means stay protected. ShowDialog returns false both for the
            // cancel button and for a dialog closed without a result, so either of those disables
            // blocking and reconnects. Confirming keeps blocking on.
            if (!await ShowDialog(ShowConfirmationDialog()))
            {
                await _settingsService.SetIsAtlasShieldBlockingEnabled(IsBlockingEnabled);
                await ReconnectVpn();
            }
            else
            {
                IsBlockingEnabled = true;
            }
        }

        // Persists the final flag whichever branch ran, rollbacks included, and turns the shield
        // on.
        await _settingsService.SetIsAtlasShieldBlockingEnabled(IsBlockingEnabled);
        await _settingsService.SetIsAtlasShieldEnabled(true);
        IsSafeBrowseEnabled = true;
    }

    /// <summary>
    /// Toggles the shield. Without a VPN connection the change is immediate. With one, it needs the
    /// reconnect confirmation, and declining leaves everything unchanged.
    /// </summary>
    private async Task ChangeSafeBrowseEnabled()
    {
        if (!await IsUserAllowedToUseSafeBrowse())
        {
            return;
        }

        if (!_vpnConnectionManager.CheckForActiveConnection())
        {
            await SetSafeBrowseEnabled();
        }
        else
        {
            if (!await ShowDialog(ShowReconnectConfirmationDialog()))
            {
                return;
            }

            await SetSafeBrowseEnabled();
            await ReconnectVpn();
        }
    }

    /// <summary>
    /// Clears the existing collection in place rather than assigning a new one, so the instance the
    /// view is bound to is emptied.
    /// </summary>
    private void ClearTrackersBinding()
    {
        BlockedTrackersCount = 0;
        DetectedTrackersCount = 0;
        IsTrackersExist = false;
        IsBlockedTrackersExists = false;
        AllTrackersList.Clear();
    }

    private async Task GoBackToAssistantView()
    {
        await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.AssistantViewModel));
        IsTrackersCleared = false;
    }

    private async Task GoToHomeView()
    {
        // Picks the home screen by user group; only Premium goes to the premium home, and every
        // other group goes to the free one.
        var userDetails = await _userDetailsQueryService.GetUserDetailsAsync();

        if (userDetails.GroupType == UserGroupType.Premium)
        {
            await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.PremiumHomeViewModel));
        }
        else
        {
            await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.FreeHomeViewModel));
        }

        IsTrackersCleared = false;
    }

    private async Task GoToInfoView()
    {
        await ShowDialog(_viewModelLocator.GetViewModel<IAtlasShieldInfoViewModel>());
        IsTrackersCleared = false;
    }

    /// <summary>
    /// Any protocol other than IKEv2 passes. IKEv2 always yields false, whatever the user answers
    /// in the switch dialog, so the caller aborts.
    /// </summary>
    private async Task<bool> IsUserAllowedToUseSafeBrowse()
    {
        if (_settingsService.VpnProtocolType != VpnProtocolTypeEnum.IKEv2)
        {
            return true;
        }

        await VerifySwitchToWireGuardUserAction();
        return false;
    }

    private async Task OpenClearTrackersDialog()
    {
        // The clear command is sent only after an explicit confirmation; cancelling or closing the
        // dialog keeps the data.
        if (!await ShowDialog(ShowClearTrackersDialog()))
        {
            return;
        }

        await _messageBus.HandleAsync(new ClearTrackersCommand());
    }

    private void OpenOptionsDialog()
    {
        // The same command both opens and closes the options panel by flipping the flag.
        IsOptionsOpened = !IsOptionsOpened;
    }

    private async Task OpenTrackersDialog(TrackerItemDto trackerDto)
    {
        var viewModel = _viewModelLocator.GetViewModel<IDetectedTrackersDialogViewModel>();
        viewModel.IsTrackerBlocked = trackerDto.IsBlocked;
        // trackerDto.DateTime already holds the text formatted in ToTrackerItemDto, so Date
        // receives it unchanged in the yyyy-MM-dd HH:mm form.
        viewModel.Date = trackerDto.DateTime.ToString(CultureInfo.InvariantCulture);
        viewModel.HostnameText = trackerDto.DomainName;
        await ShowDialog(viewModel);
    }

    private async Task ReconnectVpn()
    {
        // The busy state surrounds the reconnect so the view can show progress until the command
        // completes.
        await _busyStateService.SetBusyStateAsync();
        await _messageBus.HandleAsync(new ReconnectVpnCommand());
        await _busyStateService.ResetBusyStateAsync();
    }

    /// <summary>
    /// Flips the stored shield flag. Turning off also clears IsBlockingEnabled in memory. The
    /// stored blocking setting is written only by ChangeBlockTrackersSetting and the Free-group
    /// handler.
    /// </summary>
    private async Task SetSafeBrowseEnabled()
    {
        if (IsSafeBrowseEnabled)
        {
            await _settingsService.SetIsAtlasShieldEnabled(false);
            IsBlockingEnabled = false;
            IsSafeBrowseEnabled = false;
        }
        else
        {
            await _settingsService.SetIsAtlasShieldEnabled(true);
            IsSafeBrowseEnabled = true;
        }
    }

    private async Task ShowAllTrackersList()
    {
        // Selects newest-first ordering, so later refreshes in UpdateAllTrackersList keep date
        // order. The current collection is then sorted on the dispatcher at Background priority
        // while the busy state is shown.
        IsAllTrackerEnabled = false;
        await _busyStateService.SetBusyStateAsync();
        // ConfigureAwait(false) lets ResetBusyStateAsync continue on whatever thread the sort
        // completes on.
        await _dispatcher.InvokeAsync(async () => await AllTrackersList.SortDescending(s => s.DateTime),
            DispatcherPriority.Background).ConfigureAwait(false);
        await _busyStateService.ResetBusyStateAsync();
    }

    private IConfirmationDialogViewModel ShowClearTrackersDialog()
    {
        var viewModel = _viewModelLocator.GetViewModel<IConfirmationDialogViewModel>();
        viewModel.Title = Strings.TidyingUp;
        viewModel.ConfirmationButtonContent = Strings.DeleteData;
        viewModel.CancelButtonContent = Strings.Cancel;
        viewModel.Description = Strings.ClearTrackersDescription;
        viewModel.DialogImage = ConfirmationDialogImage.TidyingUp;
        return viewModel;
    }

    private IConfirmationDialogViewModel ShowConfirmationDialog()
    {
        var viewModel = _viewModelLocator.GetViewModel<IConfirmationDialogViewModel>();
        viewModel.Title = Strings.JustMakingSure;
        viewModel.ConfirmationButtonContent = Strings.StayProtected;
        viewModel.CancelButtonContent = Strings.DisableCapital;
        viewModel.Description = Strings.AtlasShieldBlockingDisableConfirmationDescription;
        viewModel.DialogImage = ConfirmationDialogImage.ShieldDisableBlockingConfirmation;
        return viewModel;
    }

    private async Task<bool> ShowDialog(IModalDialogViewModel viewModel)
    {
        // result starts false and a null dialog result maps to false, so only an explicit true
        // counts as confirmation. The dialog runs inside the dispatcher callback at
        // ApplicationIdle priority. GrayOut stays true for exactly as long as the modal call
        // blocks.
        bool? result = false;
        await _dispatcher.InvokeAsync(() =>
        {
            GrayOut = true;
            result = _dialogService.ShowDialog(this, viewModel);
            GrayOut = false;
        }, DispatcherPriority.ApplicationIdle);

        return result.GetValueOrDefault();
    }

    private async Task ShowMostCommonTrackersList()
    {
        // Selects most-common ordering, mirroring ShowAllTrackersList but sorting by Count.
        IsAllTrackerEnabled = true;
        await _busyStateService.SetBusyStateAsync();
        await _dispatcher.InvokeAsync(async () => await AllTrackersList.SortDescending(s => s.Count),
            DispatcherPriority.Background).ConfigureAwait(false);
        await _busyStateService.ResetBusyStateAsync();
    }


    private IModalDialogViewModel ShowPremiumDialog()
    {
        // Fills the premium prompt with a fixed link, the analytics label and the shield image;
        // the caller ignores the dialog's result.
        var viewModel = _viewModelLocator.GetViewModel<IPremiumContentDialogViewModel>();
        viewModel.Url = "https://vpn-provider.example/get?utm_campaign=windows&utm_term=tracker_blocker";
        viewModel.Description = Strings.PremiumContentAheadDescription;
        viewModel.AnalyticsEvent = "SafeBrowse";
        viewModel.Title = Strings.StayProtected;
        viewModel.DialogImage = PremiumDialogImage.SafeBrowse;

        return viewModel;
    }

    private IConfirmationDialogViewModel ShowReconnectConfirmationDialog()
    {
        var viewModel = _viewModelLocator.GetViewModel<IConfirmationDialogViewModel>();
        viewModel.Title = Strings.AlmostThere;
        viewModel.Description = Strings.EnableAtlasShieldByReconnectingVPN;
        viewModel.ConfirmationButtonContent = Strings.Reconnect;
        viewModel.CancelButtonContent = Strings.Cancel;
        viewModel.DialogImage = ConfirmationDialogImage.Reconnect;

        return viewModel;
    }

    /// <summary>
    /// Reuses the generic confirmation dialog. Its confirm button leads
    /// VerifySwitchToWireGuardUserAction to the protocol settings.
    /// </summary>
    private IModalDialogViewModel ShowSwitchToWireGuardViewModel()
    {
        var viewModel = _viewModelLocator.GetViewModel<IConfirmationDialogViewModel>();
        viewModel.Title = Strings.SwitchToWireGuard;
        viewModel.Description = Strings.SwitchToWireGuardDescription;
        viewModel.DialogImage = ConfirmationDialogImage.Reconnect;
        viewModel.ConfirmationButtonContent = Strings.SwitchToWireGuardLowercase;
        viewModel.CancelButtonContent = Strings.NotNow;

        return viewModel;
    }

    /// <summary>
    /// LastSeen is a Unix timestamp converted and formatted as yyyy-MM-dd HH:mm. The form is
    /// fixed-width with the largest unit first, so comparing the strings orders them by time, which
    /// the date sorts rely on. Two sightings in the same minute compare equal.
    /// </summary>
    private TrackerItemDto ToTrackerItemDto(Trackers trackers)
    {
        return new TrackerItemDto
        {
            Count = trackers.Count,
            OpenTrackersDialogCommand = OpenTrackersDialogCommand,
            DateTime = _dateTimeProvider.UnixTimeStampToDateTime(trackers.LastSeen)
                .ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture),
            DomainName = trackers.DomainName,
            IsBlocked = trackers.IsBlocked
        };
    }

    private Task UpdateAllTrackersList(IEnumerable<Trackers> trackerList)
    {
        // Builds a fresh list sorted descending, by Count when IsAllTrackerEnabled is set and
        // otherwise by the date string. For example, counts 2, 9, 4 become 9, 4, 2.
        var trackersDtoList = IsAllTrackerEnabled
            ? trackerList.Select(ToTrackerItemDto).ToList()
            .OrderByDescending(s => s.Count).ToList()
            : trackerList.Select(ToTrackerItemDto).ToList()
            .OrderByDescending(s => s.DateTime).ToList();

        // Assigning a new collection, rather than refilling the old one, makes the setter raise
        // AllTrackersList changed.
        AllTrackersList = new ObservableCollection<TrackerItemDto>(trackersDtoList);
        return Task.CompletedTask;
    }

    private async Task VerifySwitchToWireGuardUserAction()
    {
        // Confirming navigates to settings, then to the protocols page, then records the proceed
        // event. Declining or closing only records the back event.
        if (await ShowDialog(ShowSwitchToWireGuardViewModel()))
        {
            await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.SettingsViewModel));
            await _messageBus.PublishAsync(new NavigateToProtocolsMessage());
            await _analyticsService.RecordEvent(
                new AnalyticsEvent("switchtowireguard_view_proceed"));
        }
        else
        {
            await _analyticsService.RecordEvent(new AnalyticsEvent("switchtowireguard_view_back"));
        }
    }
}
