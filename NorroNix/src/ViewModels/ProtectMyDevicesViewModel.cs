/*
 * Drives a screen that sends a device-protection link to the signed-in user's email address.
 * LoadContentAsync fills Email from the user details. SendLinkCommand sets the busy state, locks
 * the send button for 15 seconds with a one-second dispatcher timer, and hands a send command to
 * the message bus. The result comes back as one of two subscribed messages. Each clears the busy
 * state and shows a window notification, and the success message also navigates to the assistant
 * view. BackCommand navigates back without sending anything.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.Resources.Properties;
using NorroNix.Services;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels;

public class ProtectMyDevicesViewModel : ViewModelBase,
    IProtectMyDevicesViewModel,
    IMessageHandler<ProtectDevicesLinkSentSuccessfullyMessage>, IMessageHandler<ProtectDevicesLinkSendingFailedMessage>
{
    /// <summary>
    /// Length of the send lock in seconds. It is counted down by one per timer tick, so the button
    /// re-enables after 15 ticks.
    /// </summary>
    private const int BlockedForSeconds = 15;
    private readonly IBusyStateService _busyStateService;
    private readonly IMessageBus _messageBus;
    private readonly IUserDetailsQueryService _userDetailsQueryService;

    /// <summary>
    /// Remaining seconds of the lock, copied into CountdownTimer on each tick.
    /// </summary>
    private int _counter;
    private DispatcherTimer _timer;
    private int _countdownTimer;
    private string? _email;
    private bool _isSendButtonDisabled;

    public ProtectMyDevicesViewModel(IMessageBus messageBus, IUserDetailsQueryService userDetailsQueryService, IBusyStateService busyStateService)
    {
        _messageBus = messageBus;
        _userDetailsQueryService = userDetailsQueryService;
        _busyStateService = busyStateService;

        // Subscribing here lets the two handlers below receive the result of the send command.
        _messageBus.Subscribe<ProtectDevicesLinkSentSuccessfullyMessage>(this);
        _messageBus.Subscribe<ProtectDevicesLinkSendingFailedMessage>(this);

        BackCommand = new RelayCommand(async () => { await GoBackToAssistant(); });
        SendLinkCommand = new RelayCommand(async () => { await SendLink(); });
    }

    public ICommand BackCommand { get; }

    public int CountdownTimer
    {
        get => _countdownTimer;
        set
        {
            if (_countdownTimer == value) return;

            _countdownTimer = value;
            RaisePropertyChanged();
        }
    }

    public string? Email
    {
        get => _email;
        set
        {
            // The comparison is ordinal, so a change only in letter case still counts as a change
            // and raises the notification.
            if (string.Equals(_email, value, StringComparison.Ordinal)) return;
            _email = value;
            RaisePropertyChanged();
        }
    }

    public bool IsSendButtonDisabled
    {
        get => _isSendButtonDisabled;
        set
        {
            if (_isSendButtonDisabled == value) return;

            _isSendButtonDisabled = value;
            RaisePropertyChanged();
        }
    }

    public ICommand SendLinkCommand { get; }

    /// <summary>
    /// Clears the busy state set in SendLink, moves to the assistant view, then shows a success
    /// notice with the address appended to the resource text. A null Email adds nothing to that
    /// text.
    /// </summary>
    public async Task HandleAsync(ProtectDevicesLinkSentSuccessfullyMessage message)
    {
        await _busyStateService.ResetBusyStateAsync();
        await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.AssistantViewModel));
        await _messageBus.PublishAsync(new ShowNotificationMessage(NotificationArea.WindowArea)
        {
            IsSuccess = true,
            Message = Resources.Properties.Resources.ProtectMyDevicesLinkSent + Email
        });
    }

    /// <summary>
    /// The view stays in place on failure. The button lock is separate and ends on its own
    /// countdown.
    /// </summary>
    public async Task HandleAsync(ProtectDevicesLinkSendingFailedMessage message)
    {
        await _busyStateService.ResetBusyStateAsync();
        await _messageBus.PublishAsync(new ShowNotificationMessage(NotificationArea.WindowArea)
        {
            IsSuccess = false,
            Message = Resources.Properties.Resources.ProtectMyDevicesLinkError
        });
    }

    public override async Task<bool> LoadContentAsync()
    {
        var userDetails = await _userDetailsQueryService.GetUserDetailsAsync();
        // Without a user Guid, Email is left as it is. Loading reports true in both cases.
        if (string.IsNullOrEmpty(userDetails?.Guid)) return true;
        
        Email = userDetails.Email;
        return true;
    }

    private void DisableSendButton()
    {
        // Each call creates a new one-second timer on the dispatcher thread, so its ticks can
        // update bound properties.
        _timer = new DispatcherTimer(DispatcherPriority.Normal) {Interval = TimeSpan.FromSeconds(1)};
        _counter = BlockedForSeconds;
        IsSendButtonDisabled = true;
        _timer.Start();
        
        _timer.Tick += DispatcherTimer_Tick;
    }

    private void DispatcherTimer_Tick(object sender, EventArgs e)
    {
        // Example: _counter starts at 15, and the first tick shows 14. The fifteenth tick reaches
        // 0, re-enables the button and stops the timer.
        _counter--;
        CountdownTimer = _counter;
        if (CountdownTimer != 0)return;
        
        IsSendButtonDisabled = false;
        _timer.Stop();
    }

    private async Task GoBackToAssistant()
    {
        await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.AssistantViewModel));
    }

    private async Task SendLink()
    {
        // The busy state and button lock start before the command is handled, so the screen is
        // blocked while the request runs. Only the two message handlers clear the busy state.
        await _busyStateService.SetBusyStateAsync();
        DisableSendButton();
        await _messageBus.HandleAsync(new SendProtectMyDevicesLinkCommand());
    }
}
