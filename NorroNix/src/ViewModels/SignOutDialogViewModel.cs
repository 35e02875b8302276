/*
 * Backs a modal sign-out dialog whose nullable DialogResult the view reads as its outcome.
 * LoadContentAsync starts the result at true. The back command and each UserSignedOut message flip
 * it, so from true it becomes false; the message arrives because the constructor subscribes the
 * instance to the message bus. The sign-out command sends SignOutUser while the busy state is set,
 * then queues an analytics event in the background.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.Dispatcher;
using NorroNix.Services;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;
using MvvmDialogs;

namespace NorroNix.ViewModels
{
    public class SignOutDialogViewModel : ViewModelBase, ISignOutDialogViewModel, IModalDialogViewModel,
        IMessageHandler<UserSignedOut>
    {
        #region Dependencies

        private readonly IAnalyticsService _analyticsService;

        private readonly IBusyStateService _busyStateService;

        private readonly IDispatcher _dispatcher;

        private readonly IMessageBus _messageBus;

        #endregion

        #region Fields

        private bool? _dialogResult;

        private ICommand _signOutCommand;

        #endregion

        #region Constructors

        public SignOutDialogViewModel(IMessageBus messageBus, IAnalyticsService analyticsService,
            IDispatcher dispatcher,
            IBusyStateService busyStateService)
        {
            _messageBus = messageBus;
            _analyticsService = analyticsService;
            _dispatcher = dispatcher;
            _busyStateService = busyStateService;

            BackCommand = new RelayCommand(GoBack);
            SignOutCommand = new RelayCommand(async () => await SignOut());

            // Registers this instance as a UserSignedOut handler, which is how a finished sign-out
            // reaches HandleAsync and flips the dialog result.
            _messageBus.Subscribe(this);
        }

        #endregion

        #region SignOutView Support

        public ICommand BackCommand { get; }

        public bool? DialogResult
        {
            get => _dialogResult;
            set
            {
                // Skipping equal values spares the bound view a change notification that would not
                // alter the dialog state.
                if (Equals(_dialogResult, value))
                    return;

                _dialogResult = value;
                RaisePropertyChanged();
            }
        }

        public async Task HandleAsync(UserSignedOut message)
        {
            // Marshals the flip through the dispatcher at Normal priority so the bound property
            // changes on the UI thread. If DialogResult is still null, negating it leaves it null.
            await _dispatcher.InvokeAsync(() => DialogResult = !DialogResult, DispatcherPriority.Normal);
        }

        public ICommand SignOutCommand
        {
            get => _signOutCommand;
            set
            {
                if (Equals(_signOutCommand, value))
                    return;

                _signOutCommand = value;
                RaisePropertyChanged();
            }
        }

        private void GoBack()
        {
            // After LoadContentAsync has set true, this turns the result to false; a null result
            // stays null.
            DialogResult = !DialogResult;
            _analyticsService.RecordEvent(new AnalyticsEvent("signOut_view_back"));
        }

        private async Task SignOut()
        {
            // The busy state has to be set before SignOutUser is sent and cleared after it
            // completes, also when the handler throws.
            await _busyStateService.SetBusyStateAsync();
            try
            {
                // If this throws, the finally block still clears the busy state, but the exception
                // leaves the method before the analytics event is queued.
                await _messageBus.HandleAsync(new SignOutUser());
            }
            finally
            {
                await _busyStateService.ResetBusyStateAsync();
            }
            // We don't want to wait for analytics to be recorded.
            Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("account_sign_out")));
        }

        #endregion

        /// <summary>
        /// Runs when the dialog content loads and seeds the result with true, so the first back
        /// press or UserSignedOut message yields false. It always reports success.
        /// </summary>
        public override Task<bool> LoadContentAsync()
        {
            DialogResult = true;
            return Task.FromResult(true);
        }
    }
}
