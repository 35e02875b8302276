/*
 * Collects an email address in a dialog and submits it for breach scanning over the message bus.
 * The add command sets a busy state and publishes UserAddedBreachEmail. The outcome comes back
 * asynchronously as BreachEmailAdded or FailedToAddBreachEmail, and both handlers clear the busy
 * state. The dialog closes by flipping DialogResult rather than assigning it, so Initialize must
 * run first to give it a known value of true. On success the breach list is refreshed and the
 * email cleared; on failure a modal warning is shown over the grayed-out dialog.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using NorroNix.Dispatcher;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.Navigation;
using NorroNix.Services;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using NorroNix.ViewModels.Contracts.DataBreachContracts;
using GalaSoft.MvvmLight.Command;
using MvvmDialogs;

namespace NorroNix.ViewModels.DataBreach;

public class AddBreachesEmailDialogViewModel : ViewModelBase, IAddBreachesEmailDialogViewModel,
    IMessageHandler<BreachEmailAdded>, IMessageHandler<FailedToAddBreachEmail>
{
    private readonly IAnalyticsService _analyticsService;
    private readonly IBusyStateService _busyStateService;
    private readonly IDialogService _dialogService;
    private readonly IDispatcher _dispatcher;
    private readonly IMessageBus _messageBus;
    private readonly IViewModelLocator _viewModelLocator;
    private bool? _dialogResult;

    private string _email;
    private bool _grayOut;

    public AddBreachesEmailDialogViewModel(
        IDispatcher dispatcher,
        IDialogService dialogService,
        IMessageBus messageBus,
        IBusyStateService busyStateService,
        IViewModelLocator viewModelLocator,
        IAnalyticsService analyticsService)
    {
        _dispatcher = dispatcher;
        _dialogService = dialogService;
        _messageBus = messageBus;
        _busyStateService = busyStateService;
        _viewModelLocator = viewModelLocator;
        _analyticsService = analyticsService;

        // The command only starts the submission; its completion is reported through the
        // subscribed messages, not by this lambda.
        AddEmailCommand = new RelayCommand(async () => await AddEmail());
        CloseDialogCommand = new RelayCommand(Close);

        // Subscribing here lets this instance receive the replies to the UserAddedBreachEmail it
        // publishes.
        _messageBus.Subscribe<BreachEmailAdded>(this);
        _messageBus.Subscribe<FailedToAddBreachEmail>(this);
    }

    /// <summary>
    /// Gets add email command.
    /// </summary>
    public ICommand AddEmailCommand { get; }

    /// <summary>
    /// Gets close dialog command.
    /// </summary>
    public ICommand CloseDialogCommand { get; }

    /// <summary>
    /// Gets or sets dialog result.
    /// </summary>
    public bool? DialogResult
    {
        get => _dialogResult;
        set
        {
            // Equal values raise no notification, which is why closing flips the value instead of
            // assigning a fixed one.
            if (_dialogResult == value)
            {
                return;
            }

            _dialogResult = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets Email.
    /// </summary>
    public string Email
    {
        get => _email;
        set
        {
            if (_email == value)
            {
                return;
            }

            _email = value;

            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the dialog is grayed out when a message dialog is displayed.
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

            RaisePropertyChanged();
        }
    }

    /// <inheritdoc/>
    public async Task HandleAsync(BreachEmailAdded message)
    {
        // The breach list is refreshed before the busy state is cleared, so the busy indicator
        // covers the reload.
        await _messageBus.HandleAsync(new GetBreachesCommand());
        await _busyStateService.ResetBusyStateAsync();

        // Analytics runs on the thread pool and is not awaited, so it neither delays this handler
        // nor passes its exceptions back to it.
        _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("data_breach_scan")));
        // After Initialize this turns true into false; a null result would stay null, since
        // negating a null bool? gives null.
        DialogResult = !DialogResult;
        Email = null;
    }

    /// <inheritdoc/>
    public async Task HandleAsync(FailedToAddBreachEmail message)
    {
        await _busyStateService.ResetBusyStateAsync();
        var dialogModel = _viewModelLocator.GetViewModel<IMessageDialogViewModel>();
        dialogModel.Title = NorroNix.Resources.Properties.Resources.EmailSendFailed;
        dialogModel.Message = NorroNix.Resources.Properties.Resources.EmailSendFailedWarningMessage;
        dialogModel.PrimaryButtonContent = NorroNix.Resources.Properties.Resources.Ok;

        await _dispatcher.InvokeAsync(() => ShowMessageDialog(dialogModel), DispatcherPriority.Normal);
        // Runs only after the dispatched dialog call returns, so this dialog closes after the
        // warning has been handled.
        DialogResult = !DialogResult;
    }

    /// <inheritdoc />
    public override Task<bool> Initialize()
    {
        // Gives the toggles in Close and the handlers a non-null starting value.
        DialogResult = true;
        return Task.FromResult(true);
    }

    private async Task AddEmail()
    {
        // Set before publishing; only the two message handlers reset it, so a reply must arrive to
        // clear it.
        await _busyStateService.SetBusyStateAsync();
        await _messageBus.HandleAsync(new UserAddedBreachEmail(Email));
    }

    private void Close()
    {
        Email = null;
        DialogResult = !DialogResult;
    }

    private void ShowMessageDialog(IModalDialogViewModel viewModel)
    {
        // Gray out background
        GrayOut = true;

        // Show dialog
        _dialogService.ShowDialog(this, viewModel);

        // Add background back
        GrayOut = false;
    }
}
