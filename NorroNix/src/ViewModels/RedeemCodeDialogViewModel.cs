/*
 * Backs a dialog where the user enters a promo code and redeems it. Redeeming records an analytics
 * event, sets the busy state, hands a UserRedeemedCode command to the message bus and then resets
 * the busy state. The outcome arrives separately as a RedeemCodeVerificationFailed or
 * RedeemCodeVerified message, which the constructor subscribes to. Failure raises IsRedeemFailed,
 * while success clears the code, inverts DialogResult on the dispatcher and publishes a success
 * notification. Initialize sets DialogResult to true, so after it either Back or a successful
 * redemption moves it to false.
 */
#nullable enable

using System.Windows.Input;
using System.Windows.Threading;

using NorroNix.Dispatcher;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.Services;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;

using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels;

public class RedeemCodeDialogViewModel : ViewModelBase, IRedeemCodeDialogViewModel, IMessageHandler<RedeemCodeVerificationFailed>, IMessageHandler<RedeemCodeVerified>
{
    private readonly IAnalyticsService _analyticsService;
    private readonly IBusyStateService _busyStateService;
    private readonly IDispatcher _dispatcher;
    private readonly IMessageBus _messageBus;

    /// <summary>
    /// Nullable, so an unset result differs from both true and false; inverting null with the !
    /// operator leaves it null.
    /// </summary>
    private bool? _dialogResult;
    private string? _promoCode;
    private bool _isRedeemEnabled;
    private bool _isRedeemFailed;

    public RedeemCodeDialogViewModel(IAnalyticsService analyticsService, IBusyStateService busyStateService, IDispatcher dispatcher, IMessageBus messageBus)
    {
        _analyticsService = analyticsService;
        _busyStateService = busyStateService;
        _dispatcher = dispatcher;
        _messageBus = messageBus;

        RedeemCommand = new RelayCommand(async () =>
        {
            // Both flags are cleared before the awaited call, so redeem stays disabled while it
            // runs and an earlier failure is hidden; a failure message arriving meanwhile sets
            // IsRedeemFailed back to true.
            IsRedeemEnabled = IsRedeemFailed = false;
            await RedeemCode();
            // Re-enabled by the same rule as the PromoCode setter, so a code cleared on success
            // leaves it disabled.
            IsRedeemEnabled = !string.IsNullOrWhiteSpace(PromoCode);
        });
        BackCommand = new RelayCommand(GoBack);

        // These subscriptions route the verification outcome to the two HandleAsync overloads
        // below.
        _messageBus.Subscribe<RedeemCodeVerificationFailed>(this);
        _messageBus.Subscribe<RedeemCodeVerified>(this);
    }

    public ICommand BackCommand { get; }

    public bool? DialogResult
    {
        get => _dialogResult;
        set
        {
            if (_dialogResult == value)
            {
                return;
            }

            _dialogResult = value;
            RaisePropertyChanged();
        }
    }

    public bool IsRedeemEnabled
    {
        get => _isRedeemEnabled;
        set
        {
            if (_isRedeemEnabled == value)
            {
                return;
            }

            _isRedeemEnabled = value;
            RaisePropertyChanged();
        }
    }

    public bool IsRedeemFailed
    {
        get => _isRedeemFailed;
        set
        {
            if (_isRedeemFailed == value)
            {
                return;
            }

            _isRedeemFailed = value;
            RaisePropertyChanged();
        }
    }

    public string? PromoCode
    {
        get => _promoCode;
        set
        {
            // Ordinal comparison means a change only in letter case still counts as a new code and
            // resets the failure flag.
            if (string.Equals(_promoCode, value, StringComparison.Ordinal))
            {
                return;
            }

            // A null, empty or whitespace-only code leaves redeem disabled, and any edit hides a
            // previous failure.
            IsRedeemEnabled = !string.IsNullOrWhiteSpace(value);
            IsRedeemFailed = false;
            Set(ref _promoCode, value);
            RaisePropertyChanged();
        }
    }

    public ICommand RedeemCommand { get; }

    public Task HandleAsync(RedeemCodeVerificationFailed message)
    {
        IsRedeemFailed = true;
        return Task.CompletedTask;
    }

    public async Task HandleAsync(RedeemCodeVerified message)
    {
        // Clearing goes through the setter, which also turns IsRedeemEnabled and IsRedeemFailed
        // off.
        PromoCode = default;

        // Marshalled through the dispatcher as in Initialize; starting from true, the result
        // becomes false.
        await _dispatcher.InvokeAsync(() => DialogResult = !DialogResult, DispatcherPriority.Normal);
        await _messageBus.PublishAsync(new ShowNotificationMessage(NotificationArea.WindowArea) { Message = Resources.Properties.Resources.NotificationRedeemCodeSuccess, IsSuccess = true });
    }

    public override async Task<bool> Initialize()
    {
        await _dispatcher.InvokeAsync(() => DialogResult = true, DispatcherPriority.Normal);

        return true;
    }

    private void GoBack()
    {
        PromoCode = default;
        // Starting from true, as set by Initialize, this becomes false; a null result stays null.
        DialogResult = !DialogResult;
        _analyticsService.RecordEvent(new("redeemCode_view_back"));
    }

    private async Task RedeemCode()
    {
        await _analyticsService.RecordEvent(new("redeemCode_view_button"));
        await _busyStateService.SetBusyStateAsync();

        // The bus handles the command, but the verification result is not returned here; it comes
        // back as one of the subscribed messages.
        await _messageBus.HandleAsync(new UserRedeemedCode
        {
            PromoCode = PromoCode
        });
        // Reached only if the awaited calls above complete without throwing.
        await _busyStateService.ResetBusyStateAsync();
    }
}
