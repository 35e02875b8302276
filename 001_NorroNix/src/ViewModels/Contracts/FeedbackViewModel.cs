using System;
using System.Threading.Tasks;
using System.Windows.Input;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Commands.Feedback;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Messaging.Messages.UserFeedback;
using NorroNix.Resources.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels.Contracts
{
    public class FeedbackViewModel : ViewModelBase, IFeedbackViewModel,
        IMessageHandler<FeedbackSentSuccessfullyMessage>,
        IMessageHandler<FailedToSendFeedbackMessage>,
        IMessageHandler<FeedbackConsentsGivenStatusMessage>
    {
        private const int MaxInputCharacters = 500;
        private readonly IMessageBus _messageBus;

        private string _inputText;
        private bool _isCharactersExceeded;
        private bool _isFeedbackContactConsentGiven;
        private bool _isFormSubmitted;
        private bool _isInputEmpty;
        private bool _isProductResearchConsentGiven;

        /// <summary>
        /// This constructor creates no commands and no bus, so any command or handler call on this
        /// instance fails.
        /// </summary>
        public FeedbackViewModel()
        {
            IsFormSubmitted = false;
        }

        public FeedbackViewModel(IMessageBus messageBus)
        {
            _messageBus = messageBus;
            // RelayCommand takes a synchronous action, so exceptions from these async lambdas are
            // not returned to the caller.
            SubmitCommand = new RelayCommand(async () => await Submit());
            SetFeedbackContactConsentGivenCommand = new RelayCommand(async () => await SetFeedbackContactConsent());
            SetProductResearchConsentGivenCommand = new RelayCommand(async () => await SetProductResearchConsent());
            SubmitAnotherFeedbackCommand = new RelayCommand(() => IsFormSubmitted = false);
            messageBus.Subscribe<FailedToSendFeedbackMessage>(this);
            messageBus.Subscribe<FeedbackSentSuccessfullyMessage>(this);
            messageBus.Subscribe<FeedbackConsentsGivenStatusMessage>(this);
        }

        public string InputText
        {
            get => _inputText;

            set
            {
                // Ordinal comparison means a change in letter case alone still counts as an edit
                // and revalidates.
                if (string.Equals(_inputText, value, StringComparison.Ordinal))
                    return;

                _inputText = value;
                RaisePropertyChanged();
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
                RaisePropertyChanged();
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
                RaisePropertyChanged();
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
                RaisePropertyChanged();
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
                RaisePropertyChanged();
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
                RaisePropertyChanged();
            }
        }

        public ICommand SetFeedbackContactConsentGivenCommand { get; }
        public ICommand SetProductResearchConsentGivenCommand { get; }
        public ICommand SubmitAnotherFeedbackCommand { get; }
        public ICommand SubmitCommand { get; }

        /// <summary>
        /// Marking the form submitted before clearing the text means any view bound to
        /// IsFormSubmitted switches away before the empty input is seen.
        /// </summary>
        public Task HandleAsync(FeedbackSentSuccessfullyMessage message)
        {
            IsFormSubmitted = true;
            // Clearing the text after a successful send runs ValidateInput, which resets both
            // warnings, so the next message starts from a blank, valid form.
            InputText = null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// A failed send leaves the text and flags untouched, so the user can retry with the same
        /// message.
        /// </summary>
        public async Task HandleAsync(FailedToSendFeedbackMessage message)
        {
            await _messageBus.PublishAsync(new ShowNotificationMessage(Domain.Enums.NotificationArea.Global)
            {
                IsSuccess = false, Message = Resources.Properties.Resources.FailedToSendFeedbackMessage
            });
        }

        /// <summary>
        /// Values from the bus overwrite the checkboxes directly, which makes the loaded consents
        /// the source of truth.
        /// </summary>
        public Task HandleAsync(FeedbackConsentsGivenStatusMessage message)
        {
            IsFeedbackContactConsentGiven = message.IsFeedbackContactConsentGiven;
            IsProductResearchConsentGiven = message.IsProductResearchConsentGiven;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Consents are requested before the feedback label is closed; the result is always true.
        /// </summary>
        public async Task<bool> LoadContentAsync()
        {
            await _messageBus.HandleAsync(new GetFeedbackConsentsCommand());
            await _messageBus.HandleAsync(new CloseFeedbackLabelCommand());
            return true;
        }

        /// <summary>
        /// The checkbox binding has already updated the property, so the command sends the new
        /// state.
        /// </summary>
        private async Task SetFeedbackContactConsent()
        {
            await _messageBus.HandleAsync(new SetFeedbackContactConsentCommand(IsFeedbackContactConsentGiven));
        }

        private async Task SetProductResearchConsent()
        {
            await _messageBus.HandleAsync(new SetProductResearchConsentGivenCommand(IsProductResearchConsentGiven));
        }

        private async Task Submit()
        {
            // The empty check runs only here, not on every edit, so a fresh form shows no warning
            // until the user tries to send.
            IsInputEmpty = string.IsNullOrEmpty(InputText);

            // The length limit is enforced by blocking the send, not by trimming the text; the
            // user must shorten it.
            if (IsInputEmpty || IsCharactersExceeded)
                return;

            await _messageBus.HandleAsync(new SendFeedbackCommand(InputText, IsFeedbackContactConsentGiven,
                IsProductResearchConsentGiven));
        }

        private void ValidateInput()
        {
            // Null input yields a null comparison, which converts to false, so a cleared box never
            // counts as exceeded. A 501-character text sets this flag and 500 does not.
            IsCharactersExceeded = InputText?.Length > MaxInputCharacters;
            // Editing clears the empty warning that Submit raised, so the warning shows only until
            // the user types again.
            IsInputEmpty = false;
        }
    }
}
