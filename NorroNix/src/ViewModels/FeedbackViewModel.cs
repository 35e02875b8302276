/*
 * Drives a feedback form. The user picks a feedback kind, which sets CurrentStep, then types text
 * that is length-checked on every change, and submits it as a SendFeedbackCommand on the message
 * bus. The outcome is not set here but arrives as bus messages: success clears the text and marks
 * the form submitted, and failure publishes an error notification. Consent flags and the free-user
 * flag are also filled in by bus messages. LoadContentAsync resets the step and the submitted
 * flag, then requests fresh consents and user details.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Commands.Feedback;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Messaging.Messages.UserFeedback;
using NorroNix.Domain.Services;
using NorroNix.Enums;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels
{
    using NorroNix.Resources.Properties;

    /// <summary>
    /// The service-taking constructor subscribes this instance to four bus message types. Each
    /// handler below only updates bindable state or publishes a notification.
    /// </summary>
    public class FeedbackViewModel : ViewModelBase, IFeedbackViewModel,
        IMessageHandler<FeedbackSentSuccessfullyMessage>,
        IMessageHandler<FailedToSendFeedbackMessage>,
        IMessageHandler<FeedbackConsentsGivenStatusMessage>,
        IMessageHandler<UserDetailsChanged>
    {
        /// <summary>
        /// Text longer than this sets IsCharactersExceeded and blocks Submit, so 501 characters is
        /// rejected and exactly 500 is accepted.
        /// </summary>
        private const int MaxInputCharacters = 500;
        private readonly IBrowserService _browserService;
        private readonly IMessageBus _messageBus;
        private readonly IUserDetailsQueryService _userDetailsQueryService;

        private string _inputText;
        private FeedbackStep _currentStep;
        private bool _isCharactersExceeded;
        private bool _isFeedbackContactConsentGiven;
        private bool _isFormSubmitted;
        private bool _isFreeUser;
        private bool _isInputEmpty;
        private bool _isProductResearchConsentGiven;

        /// <summary>
        /// Sets only the initial step and the submitted flag. Services, commands and bus
        /// subscriptions are set up by the other constructor alone.
        /// </summary>
        public FeedbackViewModel()
        {
            IsFormSubmitted = false;
            CurrentStep = FeedbackStep.Initial;
        }

        public FeedbackViewModel(
            IMessageBus messageBus,
            IBrowserService browserService,
            IUserDetailsQueryService userDetailsQueryService)
        {
            _messageBus = messageBus;
            _browserService = browserService;
            _userDetailsQueryService = userDetailsQueryService;

            // Each command starts its method without the caller waiting on it, so the view sees
            // results only through property changes.
            SubmitCommand = new RelayCommand(async () => { await Submit(); });
            SetFeedbackContactConsentGivenCommand = new RelayCommand(async () => { await SetFeedbackContactConsent(); });
            SetProductResearchConsentGivenCommand = new RelayCommand(async () => { await SetProductResearchConsent(); });

            // Clears only the submitted flag and keeps the step, so the user returns to the same
            // form kind; a successful send has already cleared the text.
            SubmitAnotherFeedbackCommand = new RelayCommand(() => { IsFormSubmitted = false; });
            LeaveCommentCommand = new RelayCommand(() => { CurrentStep = FeedbackStep.LeaveComment; });
            SuggestImprovementCommand = new RelayCommand(() => { CurrentStep = FeedbackStep.SuggestImprovement; });
            ReportProblemOrAskQuestionCommand = new RelayCommand(() => { CurrentStep = FeedbackStep.ReportProblem; });

            // The command parameter is the step to move to.
            BackCommand = new RelayCommand<FeedbackStep>(async currentScreen => { await GoBack(currentScreen); });
            VisitHelpCenterCommand = new RelayCommand(OpenHelpCenter);
            OpenLiveChatPageCommand = new RelayCommand(async () => { await OpenLiveChatPage(); });

            // From here on the bus can deliver messages to the four HandleAsync methods below.
            messageBus.Subscribe<FailedToSendFeedbackMessage>(this);
            messageBus.Subscribe<FeedbackSentSuccessfullyMessage>(this);
            messageBus.Subscribe<FeedbackConsentsGivenStatusMessage>(this);
            messageBus.Subscribe<UserDetailsChanged>(this);
        }

        public ICommand BackCommand { get; }
        public ICommand LeaveCommentCommand { get; }
        public ICommand OpenLiveChatPageCommand { get; }
        public ICommand ReportProblemOrAskQuestionCommand { get; }
        public ICommand SetFeedbackContactConsentGivenCommand { get; }
        public ICommand SetProductResearchConsentGivenCommand { get; }
        public ICommand SubmitAnotherFeedbackCommand { get; }
        public ICommand SubmitCommand { get; }
        public ICommand SuggestImprovementCommand { get; }
        public ICommand VisitHelpCenterCommand { get; }

        public FeedbackStep CurrentStep
        {
            get => _currentStep;
            set
            {
                // The equality guard skips redundant change notifications, and every bool property
                // below uses the same pattern.
                if (_currentStep == value)
                    return;
                _currentStep = value;
                RaisePropertyChanged(nameof(CurrentStep));
            }
        }

        public string InputText
        {
            get => _inputText;
            set
            {
                // An ordinal match returns early, so setting the same text again neither notifies
                // nor re-runs ValidateInput.
                if (string.Equals(_inputText, value, StringComparison.Ordinal))
                    return;

                _inputText = value;
                RaisePropertyChanged(nameof(InputText));
                // Validating after every change, including clearing to null, hides the empty-input
                // warning as soon as the text changes.
                ValidateInput();
            }
        }

        public bool IsCharactersExceeded
        {
            get => _isCharactersExceeded;
            set
            {
                if (_isCharactersExceeded == value)
                    return;

                _isCharactersExceeded = value;
                RaisePropertyChanged(nameof(IsCharactersExceeded));
            }
        }

        public bool IsFeedbackContactConsentGiven
        {
            get => _isFeedbackContactConsentGiven;
            set
            {
                if (_isFeedbackContactConsentGiven == value)
                    return;

                _isFeedbackContactConsentGiven = value;
                RaisePropertyChanged(nameof(IsFeedbackContactConsentGiven));
            }
        }

        public bool IsFormSubmitted
        {
            get => _isFormSubmitted;
            set
            {
                if (_isFormSubmitted == value)
                    return;

                _isFormSubmitted = value;
                RaisePropertyChanged(nameof(IsFormSubmitted));
            }
        }

        public bool IsFreeUser
        {
            get => _isFreeUser;
            set
            {
                if (_isFreeUser == value)
                    return;

                _isFreeUser = value;
                RaisePropertyChanged(nameof(IsFreeUser));
            }
        }

        public bool IsInputEmpty
        {
            get => _isInputEmpty;
            set
            {
                if (_isInputEmpty == value)
                    return;

                _isInputEmpty = value;
                RaisePropertyChanged(nameof(IsInputEmpty));
            }
        }

        public bool IsProductResearchConsentGiven
        {
            get => _isProductResearchConsentGiven;
            set
            {
                if (_isProductResearchConsentGiven == value)
                    return;

                _isProductResearchConsentGiven = value;
                RaisePropertyChanged(nameof(IsProductResearchConsentGiven));
            }
        }

        /// <summary>
        /// Clearing InputText runs ValidateInput, where null?.Length &gt; 500 is false, so both
        /// warnings reset together with the text.
        /// </summary>
        public Task HandleAsync(FeedbackSentSuccessfullyMessage message)
        {
            IsFormSubmitted = true;
            InputText = null;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Form state is left as it is on failure, so the typed text stays available for another
        /// try.
        /// </summary>
        public async Task HandleAsync(FailedToSendFeedbackMessage message)
        {
            await _messageBus.PublishAsync(new ShowNotificationMessage(NotificationArea.WindowArea)
            {
                IsSuccess = false,
                Message = Resources.FailedToSendFeedbackMessage,
            });
        }

        public Task HandleAsync(FeedbackConsentsGivenStatusMessage message)
        {
            IsFeedbackContactConsentGiven = message.IsFeedbackContactConsentGiven;
            IsProductResearchConsentGiven = message.IsProductResearchConsentGiven;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Any group other than Free counts as not free.
        /// </summary>
        public Task HandleAsync(UserDetailsChanged message)
        {
            IsFreeUser = message.UserDetails.GroupType == UserGroupType.Free;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Navigation is reset before the awaits, so the view opens on the first screen even while
        /// the requests are pending.
        /// </summary>
        public override async Task<bool> LoadContentAsync()
        {
            CurrentStep = FeedbackStep.Initial;
            IsFormSubmitted = false;

            // The consent flags are not read from this call; they change only when a
            // FeedbackConsentsGivenStatusMessage is handled.
            await _messageBus.HandleAsync(new GetFeedbackConsentsCommand());
            await _messageBus.HandleAsync(new ToggleFeedbackLabelCommand(false));
            var user = await _userDetailsQueryService.GetUserDetailsAsync();
            // A null user leaves IsFreeUser at its last value.
            if (user != null)
                IsFreeUser = user.GroupType == UserGroupType.Free;

            return true;
        }

        /// <summary>
        /// With unsaved text, the step changes only if the user confirms the dialog; cancelling
        /// leaves both the text and the step untouched.
        /// </summary>
        private async Task GoBack(FeedbackStep step)
        {
            if (!string.IsNullOrEmpty(InputText))
            {
                await _messageBus.PublishAsync(new ShowConfirmationDialog
                {
                    DialogTitle = Resources.AreYouSureToCloseThisForm,
                    Description = Resources.MessageWillBeLost,
                    ConfirmationButtonContent = Resources.Close,
                    CancelButtonContent = Resources.Resume,
                    DialogImage = ConfirmationDialogImage.FeedbackMessageRemove,
                    PrimaryButtonCallback = () => Task.Run(() =>
                    {
                        // The text is cleared before moving, so a later Back press with no new
                        // typing skips the dialog.
                        InputText = null;
                        CurrentStep = step;
                    }),
                });
                return;
            }

            // This path is also reached from the submitted screen, so the submitted flag is
            // cleared before changing the step.
            IsFormSubmitted = false;
            CurrentStep = step;
        }

        private void OpenHelpCenter()
        {
            _browserService.OpenBrowser("https://help.provider.example/hc");
        }

        /// <summary>
        /// Free users get an upgrade dialog instead of the chat page; everyone else gets the
        /// browser.
        /// </summary>
        private async Task OpenLiveChatPage()
        {
            if (IsFreeUser)
            {
                await _messageBus.PublishAsync(new ShowPremiumContentDialogMessage
                {
                    Title = Resources.StartChatWithSupport,
                    Description = Resources.StartChatWithSupportUpgradeDescription,
                    DialogImage = PremiumDialogImage.FeedbackSupportChat,
                    Url = "https://provider.example/get?utm_campaign=windows&utm_term=live_chat",
                });

                return;
            }

            _browserService.OpenBrowser("https://account.provider.example/login");
        }

        /// <summary>
        /// Sends the value IsFeedbackContactConsentGiven holds when the command runs, so the bound
        /// toggle must have written the property first.
        /// </summary>
        private async Task SetFeedbackContactConsent()
        {
            await _messageBus.HandleAsync(new SetFeedbackContactConsentCommand(IsFeedbackContactConsentGiven));
        }

        /// <summary>
        /// Same rule as above: the value sent is whatever IsProductResearchConsentGiven holds at
        /// that moment.
        /// </summary>
        private async Task SetProductResearchConsent()
        {
            await _messageBus.HandleAsync(new SetProductResearchConsentGivenCommand(IsProductResearchConsentGiven));
        }

        /// <summary>
        /// IsInputEmpty becomes true only here, so the empty warning appears on a submit attempt
        /// and not while typing.
        /// </summary>
        private async Task Submit()
        {
            IsInputEmpty = string.IsNullOrEmpty(InputText);

            // Nothing is sent when the text is null, empty or over 500 characters, and the warning
            // properties show which case applied.
            if (IsInputEmpty || IsCharactersExceeded)
                return;

            // The type depends on which screen the user picked; Initial falls through to Comment.
            var feedbackType = CurrentStep switch
            {
                FeedbackStep.LeaveComment => FeedbackType.Comment,
                FeedbackStep.SuggestImprovement => FeedbackType.Improvement,
                FeedbackStep.ReportProblem => FeedbackType.Problem,
                _ => FeedbackType.Comment,
            };

            // The request carries the consent flags as they stand at submit time.
            var request = new UserFeedbackRequest
            {
                Feedback = InputText,
                Type = feedbackType,
                IsFeedbackContactConsentGiven = IsFeedbackContactConsentGiven,
                IsProductResearchConsentGiven = IsProductResearchConsentGiven,
            };

            // No submitted state is set here. The handlers for FeedbackSentSuccessfullyMessage and
            // FailedToSendFeedbackMessage update the form when those messages arrive.
            await _messageBus.HandleAsync(new SendFeedbackCommand(request));
        }

        private void ValidateInput()
        {
            // This is a lifted comparison: null text gives false, 500 characters gives false, and
            // 501 characters gives true.
            IsCharactersExceeded = InputText?.Length > MaxInputCharacters;
            // Any edit clears the empty warning that Submit may have raised.
            IsInputEmpty = false;
        }
    }
}
