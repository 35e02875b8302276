/*
 * Runs a login and sign-up dialog as a series of steps held in CurrentStep, which view commands
 * change while recording analytics events and sending email or code-check commands over the
 * message bus. Replies come back later as bus messages that the constructor subscribes this
 * instance to. Each reply handler either clears or sets the busy state, and then moves the step or
 * publishes a notification to the dialog area. Each email send also starts a one-second timer that
 * keeps the send buttons disabled for a fixed number of seconds. Every change to the verification
 * code is checked against a 40-hex-digit pattern, and the result is exposed as
 * IsVerificationCodeValid.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using NorroNix.Dispatcher;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.Enums;
using NorroNix.Resources.Properties;
using NorroNix.Services;
using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels
{
    /// <summary>
    /// Each IMessageHandler interface listed here has a matching Subscribe call in the constructor,
    /// which is how this instance registers for that message type.
    /// </summary>
    public class LoginDialogViewModel : Base.ViewModelBase,
        Contracts.ILoginDialogViewModel,
        IMessageHandler<EmailSent>,
        IMessageHandler<EmailSendingFailed>,
        IMessageHandler<SignInFailed>,
        IMessageHandler<SignInSuccess>,
        IMessageHandler<OpenLoginDialogMessage>
    {
        /// <summary>
        /// Number of seconds the send buttons stay disabled after a send; DispatcherTimer_Tick
        /// counts down from this value once per second.
        /// </summary>
        private const int BlockedForSeconds = 15;
        /// <summary>
        /// Anchored at both ends, so only exactly 40 hex digits in either case match; leading or
        /// trailing spaces, or a 39- or 41-character value, fail.
        /// </summary>
        private const string RegexPattern = "^[a-fA-F0-9]{40}$";

        private readonly IAnalyticsService _analyticsService;
        private readonly IBrowserService _browserService;
        private readonly IBusyStateService _busyStateService;
        private readonly IDispatcher _dispatcher;

        private readonly IMessageBus _messageBus;
        private readonly IUserDetailsQueryService _userDetailsQueryService;

        private int _activeSlideNumber;
        /// <summary>
        /// Private countdown that the tick handler decrements; CountdownTimer mirrors it for the
        /// view.
        /// </summary>
        private int _counter;
        private int _countdownTimer;
        private CurrentLoginStep _currentStep;
        private string _email;
        /// <summary>
        /// True when the user chose to log in as an existing user rather than sign up;
        /// SendLoginEmail uses it to drop marketing consent.
        /// </summary>
        private bool _isLogInOperation;
        private bool _isMarketingConsentGiven;
        private bool _isSendButtonsDisabled;
        private bool _isVerificationCodeValid;

        /// <summary>
        /// Replaced by a new timer on every call to DisableSendButtons.
        /// </summary>
        private DispatcherTimer _timer;
        private string _verificationCode;
        private WindowState _windowState;

        public LoginDialogViewModel(
            IAnalyticsService analyticsService,
            IMessageBus messageBus,
            IBusyStateService busyStateService,
            IDispatcher dispatcher,
            IBrowserService browserService,
            IUserDetailsQueryService userDetailsQueryService)
        {
            _analyticsService = analyticsService;
            _messageBus = messageBus;
            _busyStateService = busyStateService;
            _dispatcher = dispatcher;
            _browserService = browserService;
            _userDetailsQueryService = userDetailsQueryService;

            _messageBus.Subscribe<EmailSent>(this);
            _messageBus.Subscribe<EmailSendingFailed>(this);
            _messageBus.Subscribe<SignInFailed>(this);
            _messageBus.Subscribe<SignInSuccess>(this);
            _messageBus.Subscribe<OpenLoginDialogMessage>(this);

            // The command lambdas become async void delegates, so an exception inside GoBack,
            // LogIn and the others is raised on the synchronization context instead of being
            // returned to the command.
            BackCommand = new RelayCommand<CurrentLoginStep>(
                async param => await GoBack(param));

            VerifyCodeCommand = new RelayCommand(
                async () => await VerifyCode());

            SignUpCommand = new RelayCommand<bool>(SignUp);

            OpenTermsOfServiceCommand = new RelayCommand(OpenTermsOfService);

            LogInCommand = new RelayCommand(async () => await LogIn());

            // Shares LogIn with LogInCommand; the resend flag only changes the analytics event
            // name from "link_send" to "link_resend".
            ResendCommand = new RelayCommand(async () => await LogIn(true));

            // Goes through the same SendLoginEmail path, but records "code_resend".
            ResendCodeCommand = new RelayCommand(async () => await ResendCode());

            UseSignInCodeCommand = new RelayCommand<CurrentLoginStep>(
                async param => await UseSignInCode(param));

            OpenBrowserCommand = new RelayCommand(OpenBrowser);
        }

        /// <summary>
        /// Leaves every service field and command property null, so on an instance built this way
        /// only the property getters and setters can be used.
        /// </summary>
        public LoginDialogViewModel()
        {
            ActiveSlideNumber = 1;
            CurrentStep = CurrentLoginStep.ApplicationRestriction;
        }

        /// <summary>
        /// This setter and the setters below return early on an equal value, so no PropertyChanged
        /// is raised when nothing changes.
        /// </summary>
        public int ActiveSlideNumber
        {
            get => _activeSlideNumber;
            set
            {
                if (_activeSlideNumber == value)
                {
                    return;
                }

                _activeSlideNumber = value;
                RaisePropertyChanged(nameof(ActiveSlideNumber));
            }
        }

        public ICommand BackCommand { get; }

        public int CountdownTimer
        {
            get => _countdownTimer;
            set
            {
                if (_countdownTimer == value)
                {
                    return;
                }

                _countdownTimer = value;
                RaisePropertyChanged(nameof(CountdownTimer));
            }
        }

        public CurrentLoginStep CurrentStep
        {
            get => _currentStep;
            set
            {
                if (_currentStep == value)
                {
                    return;
                }

                _currentStep = value;
                RaisePropertyChanged(nameof(CurrentStep));
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                // Ordinal comparison means a case-only edit, such as "A@x" to "a@x", counts as a
                // change and raises the event.
                if (string.Equals(_email, value, StringComparison.Ordinal))
                {
                    return;
                }

                _email = value;
                RaisePropertyChanged(nameof(Email));
            }
        }

        public bool IsLogInOperation
        {
            get => _isLogInOperation;
            set
            {
                if (_isLogInOperation == value)
                {
                    return;
                }

                _isLogInOperation = value;
                RaisePropertyChanged(nameof(IsLogInOperation));
            }
        }

        public bool IsMarketingConsentGiven
        {
            get => _isMarketingConsentGiven;
            set
            {
                if (_isMarketingConsentGiven == value)
                {
                    return;
                }

                _isMarketingConsentGiven = value;
                RaisePropertyChanged(nameof(IsMarketingConsentGiven));
            }
        }

        public bool IsSendButtonsDisabled
        {
            get => _isSendButtonsDisabled;
            set
            {
                if (_isSendButtonsDisabled == value)
                {
                    return;
                }

                _isSendButtonsDisabled = value;
                RaisePropertyChanged(nameof(IsSendButtonsDisabled));
            }
        }

        public bool IsVerificationCodeValid
        {
            get => _isVerificationCodeValid;
            set
            {
                if (_isVerificationCodeValid == value)
                {
                    return;
                }

                _isVerificationCodeValid = value;
                RaisePropertyChanged(nameof(IsVerificationCodeValid));
            }
        }

        public ICommand LogInCommand { get; }

        public ICommand OpenBrowserCommand { get; }

        public ICommand OpenTermsOfServiceCommand { get; }

        public ICommand ResendCodeCommand { get; }
        public ICommand ResendCommand { get; }

        public ICommand SignUpCommand { get; }

        public ICommand UseSignInCodeCommand { get; }

        public string VerificationCode
        {
            get => _verificationCode;
            set
            {
                if (_verificationCode == value)
                {
                    return;
                }

                _verificationCode = value;
                RaisePropertyChanged(nameof(VerificationCode));
                // Validity is recomputed after the code's own change notification. For example, 40
                // hex characters give true, while 39 characters, null or text with a non-hex
                // letter give false.
                IsVerificationCodeValid = IsSha1CodeValid(value);
            }
        }

        public ICommand VerifyCodeCommand { get; }

        public WindowState WindowState
        {
            get => _windowState;
            set
            {
                if (_windowState == value)
                {
                    return;
                }

                _windowState = value;
                RaisePropertyChanged(nameof(WindowState));
            }
        }

        /// <summary>
        /// The step is updated through the awaited dispatcher call before GetMessageText runs. As a
        /// result, a send that lands on CodeVerify reports ConfirmationCodeSent, and one that lands
        /// on Verify reports VerificationLinkSent.
        /// </summary>
        public async Task HandleAsync(EmailSent message)
        {
            await _busyStateService.ResetBusyStateAsync();

            await _dispatcher.InvokeAsync(() =>
            {
                // Any send that starts from Login or Verify lands on Verify; sends from
                // any other step, such as code resends, land on CodeVerify. This runs on the
                // dispatcher because CurrentStep is bound to the view.
                CurrentStep = CurrentStep == CurrentLoginStep.Login ||
                              CurrentStep == CurrentLoginStep.Verify
                    ? CurrentLoginStep.Verify
                    : CurrentLoginStep.CodeVerify;
            }, DispatcherPriority.Background);

            await _messageBus.PublishAsync(new ShowNotificationMessage(NotificationArea.DialogWindowArea)
                {Message = GetMessageText(), IsSuccess = true});
        }

        /// <summary>
        /// A failed send leaves CurrentStep unchanged; it only clears the busy state and shows the
        /// warning chosen by GetNotificationMessage.
        /// </summary>
        public async Task HandleAsync(EmailSendingFailed message)
        {
            await _busyStateService.ResetBusyStateAsync();
            await _messageBus.PublishAsync(new ShowNotificationMessage(NotificationArea.DialogWindowArea)
            {
                Message = GetNotificationMessage(message),
                IsSuccess = false
            });
        }

        public async Task HandleAsync(SignInFailed message)
        {
            await _busyStateService.ResetBusyStateAsync();
            // The analytics call is started and its task discarded, so the notification is not
            // delayed, and any exception thrown by RecordEvent is not observed here.
            _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("sign_in_failed")));
            await _messageBus.PublishAsync(new ShowNotificationMessage(NotificationArea.DialogWindowArea)
            {
                Message = Resources.Properties.Resources.FailedToSignIn,
                IsSuccess = false
            });
        }

        /// <summary>
        /// This handler sets the busy state and does not reset it. It waits for a forced
        /// user-details refresh, which cannot be cancelled from here, before it clears Email and
        /// returns to the Initial step.
        /// </summary>
        public async Task HandleAsync(SignInSuccess message)
        {
            await _busyStateService.SetBusyStateAsync();
            await _userDetailsQueryService.ForceGetUserDetailsAsync(CancellationToken.None);
            Email = null;
            CurrentStep = CurrentLoginStep.Initial;
        }

        private static string GetNotificationMessage(EmailSendingFailed message)
        {
            // Error text is lower-cased before matching, so "Timestamp Unacceptable" selects
            // TimeSyncError. Any text not listed falls through to the generic send-failed warning.
            return (message.Error.ToLower()) switch
            {
                "timestamp unacceptable" => Resources.Properties.Resources.TimeSyncError,
                "email already registered" => Resources.Properties.Resources.EmailAlreadyRegistered,
                _ => Resources.Properties.Resources.EmailSendFailedWarningMessage
            };
        }

        private void DisableSendButtons()
        {
            // Every send resets the counter to 15 on a fresh timer. CountdownTimer is not set
            // here, so it keeps its old value until the first tick sets it to 14.
            _timer = new DispatcherTimer(DispatcherPriority.Normal) {Interval = TimeSpan.FromSeconds(1)};
            _counter = BlockedForSeconds;
            IsSendButtonsDisabled = true;
            _timer.Start();

            _timer.Tick += DispatcherTimer_Tick;
        }

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Traced from 15, the ticks show 14, 13 and so on down to 0. The fifteenth tick, about
            // 15 seconds after the start, re-enables the buttons and stops the timer.
            _counter--;
            CountdownTimer = _counter;
            if (CountdownTimer != 0)
            {
                return;
            }

            IsSendButtonsDisabled = false;
            _timer.Stop();
        }

        private string GetMessageText()
        {
            // Reads the step that HandleAsync(EmailSent) has just set, so it must run after that
            // assignment.
            return CurrentStep == CurrentLoginStep.CodeVerify
                ? Resources.Properties.Resources.ConfirmationCodeSent
                : Resources.Properties.Resources.VerificationLinkSent;
        }

        /// <summary>
        /// The step changes at once; recording the analytics event and resetting the busy state
        /// come after.
        /// </summary>
        private async Task GoBack(CurrentLoginStep step)
        {
            CurrentStep = step;
            _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("verify_back")));

            await _busyStateService.ResetBusyStateAsync();
        }

        private bool IsSha1CodeValid(string input)
        {
            // The null and whitespace test runs first, so Regex.IsMatch, which throws on a null
            // input, is never reached with null.
            return !string.IsNullOrWhiteSpace(input) && System.Text.RegularExpressions.Regex.IsMatch(input, RegexPattern);
        }

        private async Task LogIn(bool resend = false)
        {
            _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent(GetAnalyticsEventName(resend))));
            await SendLoginEmail();
        }

        private void OpenBrowser()
        {
            _browserService.OpenBrowser("https://vpn-vendor.example/blog/announcement");
        }

        private void OpenTermsOfService()
        {
            _browserService.OpenBrowser("https://vpn-vendor.example/terms-of-service?utm_medium=Windows&utm_source=Support");
        }

        private async Task ResendCode()
        {
            _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("code_resend")));
            await SendLoginEmail();
        }
        /// <summary>
        /// The order is busy state, then the button lockout, then the bus command; the busy state
        /// is reset later by the EmailSent or EmailSendingFailed handler.
        /// </summary>
        private async Task SendLoginEmail()
        {
            await _busyStateService.SetBusyStateAsync();
            DisableSendButtons();
            await _messageBus.HandleAsync(new SendLinkingEmail()
            {
                Email = Email,
                IsMarketingConsentGiven = !IsLogInOperation && IsMarketingConsentGiven
            });
        }
        private string GetAnalyticsEventName(bool resend) => resend ? "link_resend" : "link_send";

        /// <summary>
        /// A true argument means an existing user logging in. Unlike the other commands, this one
        /// records its analytics event synchronously.
        /// </summary>
        private void SignUp(bool isExistingUser)
        {
            IsLogInOperation = isExistingUser;
            CurrentStep = CurrentLoginStep.Login;
            _analyticsService.RecordEvent(isExistingUser
                ? new AnalyticsEvent("login_start")
                : new AnalyticsEvent("signin_start"));
        }

        /// <summary>
        /// Moves to the step given by the view, then clears any busy state left from a previous
        /// send.
        /// </summary>
        private async Task UseSignInCode(CurrentLoginStep step)
        {
            CurrentStep = step;
            _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("signin_code_use")));
            await _busyStateService.ResetBusyStateAsync();
        }

        /// <summary>
        /// The command carries VerificationCode as it stands; this method does not check
        /// IsVerificationCodeValid. A SignInFailed reply resets the busy state set here.
        /// </summary>
        public async Task VerifyCode()
        {
            await _busyStateService.SetBusyStateAsync();
            _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("code_submit")));
            await _messageBus.HandleAsync(new VerifyCodeCommand(VerificationCode));
        }

        /// <summary>
        /// Opening the dialog by message enters the existing-user flow: IsLogInOperation becomes
        /// true, the step becomes Login, and "login_start" is recorded.
        /// </summary>
        public Task HandleAsync(OpenLoginDialogMessage dialogMessage)
        {
            SignUp(true);
            return Task.CompletedTask;
        }
    }
}
