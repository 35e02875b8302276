/*
 * Holds the account page state: signed-in flag, e-mail, user id, premium flag, expiry text and
 * whether the service has expired. Initialize and two message-bus handlers fill that state, and
 * all three route through SetUserDetailsFromResponse. That method also asks the query service
 * separately whether the service has expired. Every bindable setter ignores equal values and
 * raises PropertyChanged otherwise. Commands built in the service constructor record analytics
 * events, open the browser, show the redeem-code or sign-out dialog, copy the user id, or publish
 * an upgrade-dialog message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.Navigation;
using NorroNix.Resources.Properties;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;
using MvvmDialogs;

namespace NorroNix.ViewModels;

#pragma warning disable CA1001

/// <summary>
/// Both message interfaces are handled by HandleAsync overloads. The constructor that takes
/// services registers them with the bus.
/// </summary>
public class AccountViewModel : ViewModelBase, IAccountViewModel,
    IMessageHandler<UserDetailsChanged>, IMessageHandler<SetAccountViewModelUserDetails>
#pragma warning restore CA1001
{
    private readonly IAnalyticsService _analyticsService;
    private readonly IBrowserService _browserService;
    private readonly IDialogService _dialogService;
    private readonly IMessageBus _messageBus;
    private readonly IUserDetailsQueryService _userDetailsQueryService;
    private readonly IViewModelLocator _viewModelLocator;

    /// <summary>
    /// Backing fields for the bindable properties below. Each setter compares the new value against
    /// its field before assigning.
    /// </summary>
    private string _expireDate;
    private bool _isPremium;

    private bool _isSignedIn;

    private bool _isUserServiceExpired;

    private ICommand _redeemCodeCommand;

    private ICommand _signOutCommand;

    private ICommand _upgradeCommand;

    private string _userEmail;

    private string _userId;

    /// <summary>
    /// Sets only display values. Services, commands and bus subscriptions stay unset, so the
    /// commands below are null in an instance built this way.
    /// </summary>
    public AccountViewModel() {
        IsPremium = true;
        UserEmail = "user@mail.com";
        IsSignedIn = true;
        IsUserServiceExpired = true;
    }

    public AccountViewModel(
        IBrowserService browserService,
        IUserDetailsQueryService userDetailsQueryService,
        IMessageBus messageBus,
        IAnalyticsService analyticsService,
        IDialogService dialogService,
        IViewModelLocator viewModelLocator) {
        _browserService = browserService;
        _userDetailsQueryService = userDetailsQueryService;
        _messageBus = messageBus;
        _analyticsService = analyticsService;
        _dialogService = dialogService;
        _viewModelLocator = viewModelLocator;
        // Sign-out, upgrade and redeem-code go through setters that raise PropertyChanged. The
        // other three commands are get-only and can only be assigned here.
        SignOutCommand = new RelayCommand(SignOut);
        UpgradeCommand = new RelayCommand(Upgrade);
        // RelayCommand takes an Action, so the command returns at the lambda's first await instead
        // of waiting for the dialog.
        RedeemCodeCommand = new RelayCommand(async () => await ShowRedeemCodeDialog());
        CopyToClipboardCommand = new RelayCommand(CopyToClipboard);
        RenewPlanCommand = new RelayCommand(BrowseRenewPlan);
        RenewExpiredPlanCommand = new RelayCommand(async () => await GoToUpgradeView());
        // Subscribing at construction means bus messages can update the state before Initialize
        // runs.
        _messageBus.Subscribe<UserDetailsChanged>(this);
        _messageBus.Subscribe<SetAccountViewModelUserDetails>(this);
    }

    public ICommand CopyToClipboardCommand { get; }

    public string ExpireDate {
        get => _expireDate;
        set {
            // Ordinal comparison treats "A@x" and "a@x" as different, so a case-only change still
            // raises PropertyChanged.
            if (string.Equals(_expireDate, value, StringComparison.Ordinal)) {
                return;
            }

            _expireDate = value;
            RaisePropertyChanged(nameof(ExpireDate));
        }
    }

    public bool IsPremium {
        get => _isPremium;
        set {
            if (_isPremium == value) {
                return;
            }

            _isPremium = value;
            RaisePropertyChanged(nameof(IsPremium));
        }
    }

    public bool IsSignedIn {
        get => _isSignedIn;
        set {
            if (_isSignedIn == value) {
                return;
            }

            _isSignedIn = value;
            RaisePropertyChanged(nameof(IsSignedIn));
        }
    }

    public bool IsUserServiceExpired {
        get => _isUserServiceExpired;
        set {
            if (_isUserServiceExpired == value) {
                return;
            }

            _isUserServiceExpired = value;
            RaisePropertyChanged(nameof(IsUserServiceExpired));
        }
    }

    public ICommand RedeemCodeCommand {
        get => _redeemCodeCommand;
        set {
            if (Equals(_redeemCodeCommand, value)) {
                return;
            }

            _redeemCodeCommand = value;
            RaisePropertyChanged(nameof(RedeemCodeCommand));
        }
    }

    public ICommand RenewExpiredPlanCommand { get; }

    public ICommand RenewPlanCommand { get; }

    public ICommand SignOutCommand {
        get => _signOutCommand;
        set {
            if (Equals(_signOutCommand, value)) {
                return;
            }

            _signOutCommand = value;
            RaisePropertyChanged(nameof(SignOutCommand));
        }
    }

    public ICommand UpgradeCommand {
        get => _upgradeCommand;
        set {
            if (Equals(_upgradeCommand, value)) {
                return;
            }

            _upgradeCommand = value;
            RaisePropertyChanged(nameof(UpgradeCommand));
        }
    }

    public string UserEmail {
        get => _userEmail;
        set {
            if (string.Equals(_userEmail, value, StringComparison.Ordinal)) {
                return;
            }

            _userEmail = value;
            RaisePropertyChanged(nameof(UserEmail));
        }
    }

    public string UserId {
        get => _userId;
        set {
            if (string.Equals(_userId, value, StringComparison.Ordinal)) {
                return;
            }

            _userId = value;
            RaisePropertyChanged(nameof(UserId));
        }
    }

    /// <summary>
    /// The bool returned by the shared method is dropped here. It only reaches callers through
    /// Initialize.
    /// </summary>
    public async Task HandleAsync(UserDetailsChanged message) {
        await SetUserDetailsFromResponse(message.UserDetails);
    }

    public async Task HandleAsync(SetAccountViewModelUserDetails message) {
        await SetUserDetailsFromResponse(message.UserDetails);
    }

    /// <summary>
    /// Returns false when the query yields null and true otherwise. Passing CancellationToken.None
    /// means the query cannot be cancelled from here.
    /// </summary>
    public override async Task<bool> Initialize() {
        var userDetails = await _userDetailsQueryService.GetUserDetailsAsync(
            CancellationToken.None);
        return await SetUserDetailsFromResponse(userDetails);
    }

    private void BrowseRenewPlan() {
        _analyticsService.RecordEvent(new AnalyticsEvent("renew_plan"));
        _browserService.OpenBrowser("https://vpn-provider.example/get?utm_campaign=windows&utm_term=renewplan");
    }

    private void CopyToClipboard() {
        // A null or empty id copies nothing and shows no notification.
        if (string.IsNullOrEmpty(UserId)) {
            return;
        }

        Clipboard.SetText(UserId);
        // Shows a success notification in the window area once the id is on the clipboard.
        _messageBus.PublishAsync(new ShowNotificationMessage(NotificationArea.WindowArea) {
            Message = Resources.Properties.Resources.NotificationUserIdCopied,
            IsSuccess = true
        });
    }

    /// <summary>
    /// Opens no dialog itself. Whatever handles OpenUpgradeDialogMessage on the bus does that.
    /// </summary>
    private async Task GoToUpgradeView() {
        await _messageBus.PublishAsync(new OpenUpgradeDialogMessage());
    }

    /// <summary>
    /// Null leaves every field as it was and returns false. Otherwise there are three cases: a
    /// non-blank Guid means signed in; a blank Guid with the premium group keeps the e-mail and
    /// expiry but signs out; anything else clears the e-mail and expiry.
    /// </summary>
    private async Task<bool> SetUserDetailsFromResponse(UserDetailsDto userDetails) {
        if (userDetails == null) {
            return false;
        }

        // The expired flag comes from a separate service call, not from the DTO. It is updated
        // before the branches, so it changes for any non-null input, even when the branch taken
        // below leaves the other values unchanged.
        IsUserServiceExpired = await _userDetailsQueryService.IsUserServiceExpired();

        if (!string.IsNullOrWhiteSpace(userDetails.Guid)) {
            UserId = userDetails.Guid;
            IsSignedIn = true;
            UserEmail = userDetails.Email;
            IsPremium = userDetails.GroupType == UserGroupType.Premium;
            ExpireDate = userDetails.ExpireDate;
            return true;
        }

        // Example: a Guid of "" or "  " with the Premium group gives IsSignedIn false and
        // IsPremium true. The e-mail and expiry are copied from the DTO.
        if (userDetails.GroupType == UserGroupType.Premium) {
            UserId = userDetails.Guid;
            IsSignedIn = false;
            UserEmail = userDetails?.Email;
            IsPremium = userDetails.GroupType == UserGroupType.Premium;
            ExpireDate = userDetails.ExpireDate;
            return true;
        }

        // UserId still takes the blank Guid, which may be null, empty or whitespace. IsPremium is
        // forced to false whatever group the DTO reports.
        UserId = userDetails.Guid;
        IsSignedIn = false;
        UserEmail = string.Empty;
        IsPremium = false;
        ExpireDate = string.Empty;
        return true;
    }

    private async Task ShowRedeemCodeDialog() {
        // The analytics call runs on the thread pool and its task is discarded, so the dialog does
        // not wait for it.
        _ = Task.Run(async () =>
            await _analyticsService.RecordEvent(new AnalyticsEvent("settings_redeem_code")));
        var dialog = _viewModelLocator.GetViewModel<IRedeemCodeDialogViewModel>();
        // Initialize gives DialogResult the start value that Back and a redeemed code toggle.
        await dialog.Initialize();
        // The dialog's result is not read here.
        _dialogService.ShowDialog(this, dialog);
    }

    private void SignOut() {
        var signOutDialogViewModel = _viewModelLocator.GetViewModel<ISignOutDialogViewModel>();
        // The returned value is not awaited, so the dialog is shown without waiting for loading to
        // finish.
        signOutDialogViewModel.LoadContentAsync();

        _dialogService.ShowDialog(this, signOutDialogViewModel);
    }

    private void Upgrade() {
        // Differs from BrowseRenewPlan only in the event name and the link's query term.
        _analyticsService.RecordEvent(new AnalyticsEvent("account_upgrade"));
        _browserService.OpenBrowser("https://vpn-provider.example/get?utm_campaign=windows&utm_term=settings");
    }
}
