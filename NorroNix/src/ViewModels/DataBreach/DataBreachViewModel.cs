/*
 * Shows the breaches recorded for one monitored email address, split into a resolved and an
 * unresolved list, and lets the user resolve a breach, remove the email, or go back to the email
 * list. Work is requested by sending commands over the message bus. Results come back as published
 * messages handled here, which reset the busy state and then either show an info dialog or reload
 * the breach data. New breach data replaces BreachInfo; LoadProperties then sets the summary
 * flags, and LoadBreachesAsync reconciles the two observable collections through the dispatcher.
 * LoadContentAsync has to run before GoBack or any list reconciliation, because it creates the
 * cancellation source those read.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using Microsoft.Extensions.DependencyInjection;
using MvvmDialogs;
using NorroNix.Dispatcher;
using NorroNix.Domain.Dto.Breaches;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.Dto;
using NorroNix.Navigation;
using NorroNix.Services;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using NorroNix.ViewModels.Contracts.DataBreachContracts;

namespace NorroNix.ViewModels.DataBreach;

/// <summary>
/// Receives the outcome of its own commands through the six message handler interfaces;
/// subscriptions happen only in the injecting constructor.
/// </summary>
public class DataBreachViewModel : ViewModelBase, IDataBreachViewModel,
    IMessageHandler<FailedToResolveBreach>,
    IMessageHandler<BreachResolved>,
    IMessageHandler<EmailRemovedMessage>,
    IMessageHandler<FailedToRemoveEmail>,
    IMessageHandler<OpenBreachEmailMessage>,
    IMessageHandler<GetBreachesSuccessMessage>
{
    private readonly IBusyStateService _busyStateService;
    private readonly IMessageBus _messageBus;
    private readonly IDialogService _dialogService;
    private readonly IDispatcher _dispatcher;
    private readonly IViewModelLocator _viewModelLocator;
    private readonly IUserDetailsQueryService _userDetailsQueryService;
    /// <summary>
    /// Replaced by every LoadContentAsync call. Cancelling it stops SetBreachesAsync from adding
    /// further items; GoBack and RemoveEmailAsync cancel it when leaving the view.
    /// </summary>
    private CancellationTokenSource _cts;
    /// <summary>
    /// Breach data for the email currently shown. It is set by OpenBreachEmailMessage and refreshed
    /// by GetBreachesSuccessMessage, and it is null until an email has been opened.
    /// </summary>
    private EmailBreaches _breachInfo;
    private string _email;
    private ICommand _goBackCommand;
    private bool _grayOut;
    private bool _isFreeUser;
    private bool _isResolvedBreachesExist;
    private bool _isResolvedEnabled;
    private bool _isUnresolvedBreachesExist;
    private ICommand? _openPremiumDialogCommand;
    private ICommand _removeEmailCommand;
    private ICommand _resolveBreachCommand;
    private ICommand _showResolvedBreachesCommand;
    private ICommand _showUnResolvedBreachesCommand;
    private int _unresolvedCount;
    private ObservableCollection<BreachItemDto> _resolvedBreachesList = new();
    private ObservableCollection<BreachItemDto> _unresolvedBreachesList = new();

    public DataBreachViewModel(IDispatcher dispatcher,
        IBusyStateService busyStateService,
        IMessageBus messageBus,
        IDialogService dialogService,
        IViewModelLocator viewModelLocator,
        IUserDetailsQueryService userDetailsQueryService)
    {
        _dispatcher = dispatcher;
        _busyStateService = busyStateService;
        _messageBus = messageBus;
        _dialogService = dialogService;
        _viewModelLocator = viewModelLocator;
        _userDetailsQueryService = userDetailsQueryService;

        ShowResolvedBreachesCommand = new RelayCommand(ShowResolvedBreaches);
        ShowUnResolvedBreachesCommand = new RelayCommand(ShowUnresolvedBreaches);
        // The resolve work is started on the thread pool and the task is discarded, so the command
        // returns at once; the outcome arrives later as BreachResolved or FailedToResolveBreach.
        ResolveBreachCommand = new RelayCommand<BreachItemDto>(param => { _ = Task.Run(() => ResolveBreach(param)); });
        RemoveEmailCommand = new RelayCommand(async () => { await RemoveEmailAsync(); });
        GoBackCommand = new RelayCommand(async () => { await GoBack(); });
        OpenPremiumDialogCommand = new RelayCommand(async () => { await OpenPremiumContentDialog(); });

        // Only this constructor subscribes, so an instance built by the parameterless constructor
        // never runs any HandleAsync method.
        _messageBus.Subscribe<FailedToResolveBreach>(this);
        _messageBus.Subscribe<BreachResolved>(this);
        _messageBus.Subscribe<EmailRemovedMessage>(this);
        _messageBus.Subscribe<FailedToRemoveEmail>(this);
        _messageBus.Subscribe<OpenBreachEmailMessage>(this);
        _messageBus.Subscribe<GetBreachesSuccessMessage>(this);
    }

    /// <summary>
    /// Fills the view with one sample breach in each list and sets no services or commands, so none
    /// of the message-driven or command paths can run on this instance.
    /// </summary>
    public DataBreachViewModel()
    {
        BreachInfo = new EmailBreaches()
        {
            Breaches = new List<BreachInfo>()
            {
                new ()
                {
                    BreachDate = "2022-05-09",
                    Title = "Test Breach",
                    Email = "test@testmail.example"
                }
            }
        };
        Email = "test@testmail.example";
        IsResolvedBreachesExist = true;
        IsUnresolvedBreachesExist = true;
        ResolvedBreachesList = new ObservableCollection<BreachItemDto>()
        {
            new ()
            {
                BreachName = "test breach", Email = "test@testmail.example", IsResolved = false, Password = "test password", SocialSecurityNumber = "1564556456", IsActionNeeded = false
            }
        };
        UnresolvedBreachesList = new ObservableCollection<BreachItemDto>()
        {
            new ()
            {
                BreachName = "test breach", Email = "test@testmail.example", IsResolved = false, Password = "test password", SocialSecurityNumber = "1564556456", IsActionNeeded = true
            }
        };
    }

    public EmailBreaches BreachInfo
    {
        get => _breachInfo;
        set
        {
            if (Equals(_breachInfo, value))
            {
                return;
            }

            _breachInfo = value;
            RaisePropertyChanged();
        }
    }

    public string Email
    {
        get => _email;
        // Ordinal comparison, so addresses that differ only in letter case count as a change and
        // raise PropertyChanged.
        set { if (!string.Equals(_email, value, StringComparison.Ordinal)) { _email = value; RaisePropertyChanged(); } }
    }

    public ICommand GoBackCommand
    {
        get => _goBackCommand;
        set
        {
            if (Equals(_goBackCommand, value))
            {
                return;
            }

            _goBackCommand = value;
            RaisePropertyChanged();
        }
    }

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

    public bool IsFreeUser
    {
        get => _isFreeUser;
        set
        {
            if (_isFreeUser == value)
            {
                return;
            }

            _isFreeUser = value;
            RaisePropertyChanged();
        }
    }

    public bool IsResolvedBreachesExist
    {
        get => _isResolvedBreachesExist;
        set
        {
            if (_isResolvedBreachesExist == value)
            {
                return;
            }

            _isResolvedBreachesExist = value;
            RaisePropertyChanged();
        }
    }

    public bool IsResolvedEnabled
    {
        get => _isResolvedEnabled;
        set
        {
            if (_isResolvedEnabled == value)
            {
                return;
            }

            _isResolvedEnabled = value;
            RaisePropertyChanged();
        }
    }

    public bool IsUnresolvedBreachesExist
    {
        get => _isUnresolvedBreachesExist;
        set
        {
            if (_isUnresolvedBreachesExist == value)
            {
                return;
            }

            _isUnresolvedBreachesExist = value;
            RaisePropertyChanged();
        }
    }

    public ICommand? OpenPremiumDialogCommand
    {
        get => _openPremiumDialogCommand;
        set
        {
            if (Equals(_openPremiumDialogCommand, value)) return;
            _openPremiumDialogCommand = value;
            RaisePropertyChanged();
        }
    }

    public ICommand RemoveEmailCommand
    {
        get => _removeEmailCommand;
        set
        {
            if (Equals(_removeEmailCommand, value))
            {
                return;
            }

            _removeEmailCommand = value;
            RaisePropertyChanged();
        }
    }

    public ICommand ResolveBreachCommand
    {
        get => _resolveBreachCommand;
        set
        {
            if (Equals(_resolveBreachCommand, value))
            {
                return;
            }

            _resolveBreachCommand = value;
            RaisePropertyChanged();
        }
    }

    public ObservableCollection<BreachItemDto> ResolvedBreachesList
    {
        get => _resolvedBreachesList;
        set
        {
            if (Equals(_resolvedBreachesList, value))
            {
                return;
            }

            _resolvedBreachesList = value;
            RaisePropertyChanged();
        }
    }

    public ICommand ShowResolvedBreachesCommand
    {
        get => _showResolvedBreachesCommand;
        set
        {
            if (Equals(_showResolvedBreachesCommand, value))
            {
                return;
            }

            _showResolvedBreachesCommand = value;
            RaisePropertyChanged();
        }
    }

    public ICommand ShowUnResolvedBreachesCommand
    {
        get => _showUnResolvedBreachesCommand;
        set
        {
            if (Equals(_showUnResolvedBreachesCommand, value))
            {
                return;
            }

            _showUnResolvedBreachesCommand = value;
            RaisePropertyChanged();
        }
    }

    public ObservableCollection<BreachItemDto> UnresolvedBreachesList
    {
        get => _unresolvedBreachesList;
        set
        {
            if (Equals(_unresolvedBreachesList, value))
            {
                return;
            }

            _unresolvedBreachesList = value;
            RaisePropertyChanged();
        }
    }

    public int UnresolvedCount
    {
        get => _unresolvedCount;
        set { if (_unresolvedCount != value) { _unresolvedCount = value; RaisePropertyChanged(); } }
    }

    public async Task HandleAsync(FailedToResolveBreach message)
    {
        // The busy state is cleared before the info dialog message is published, so the busy
        // indicator does not stay behind the dialog.
        await _busyStateService.ResetBusyStateAsync();
        InfoDialogMessage msg = new InfoDialogMessage()
        {
            Title = Resources.Properties.Resources.FailedToResolveBreach,
            Message = Resources.Properties.Resources.FailedToResolveBreachDescription,
            PrimaryButtonContent = Resources.Properties.Resources.Ok
        };
        await _messageBus.PublishAsync(msg);
    }

    public async Task HandleAsync(BreachResolved message)
    {
        // The breach is not updated locally. A fresh breach list is requested instead, and its
        // answer arrives as GetBreachesSuccessMessage, whose handler merges it into both lists and
        // clears the busy state.
        await _messageBus.HandleAsync(new GetBreachesCommand());
    }

    public async Task HandleAsync(EmailRemovedMessage message)
    {
        // Order matters: refresh the data, navigate to the email list, show the success
        // notification, and only then clear the busy state set by RemoveEmailAsync.
        await _messageBus.HandleAsync(new GetBreachesCommand());
        await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.DataBreachEmailListViewModel));
        await _messageBus.PublishAsync(new ShowNotificationMessage(NotificationArea.WindowArea) { IsSuccess = true, Message = Resources.Properties.Resources.EmailRemoved });
        await _busyStateService.ResetBusyStateAsync();
    }

    public async Task HandleAsync(FailedToRemoveEmail message)
    {
        await _busyStateService.ResetBusyStateAsync();
        InfoDialogMessage msg = new InfoDialogMessage()
        {
            Title = Resources.Properties.Resources.FailedToRemoveEmailTitle,
            Message = Resources.Properties.Resources.FailedToRemoveEmailDescription,
            PrimaryButtonContent = Resources.Properties.Resources.Ok
        };
        await _messageBus.PublishAsync(msg);
    }

    public async Task HandleAsync(OpenBreachEmailMessage message)
    {
        // BreachInfo is assigned on the calling thread. The summary properties are set on the
        // dispatcher and awaited before the lists are loaded, so the flags and count are in place
        // before any item is added.
        BreachInfo = message.EmailBreaches;
        await _dispatcher.InvokeAsync(LoadProperties);
        await _dispatcher.InvokeAsync(async () => { await LoadBreachesAsync(); });
    }

    public async Task HandleAsync(GetBreachesSuccessMessage message)
    {
        await _busyStateService.ResetBusyStateAsync();
        // A breach list that arrives before any email has been opened is ignored; the busy state
        // has still been reset above.
        if (BreachInfo is null)
        {
            return;
        }

        // Picks the entry for the email on screen. If the response holds a@x and b@x and b@x is
        // shown, b@x's entry becomes BreachInfo. If the email is absent, BreachInfo becomes null,
        // the lists keep their old items, and later refreshes are ignored.
        BreachInfo = message.Breaches.FirstOrDefault(s => s.Email == BreachInfo.Email);

        if (BreachInfo is null)
        {
            return;
        }

        await _dispatcher.InvokeAsync(LoadProperties);
        await _dispatcher.InvokeAsync(async () => { await LoadBreachesAsync(); });
    }

    public override Task<bool> Initialize()
    {
        return Task.FromResult(true);
    }

    public override async Task<bool> LoadContentAsync()
    {
        // A new source on each load means a cancel from an earlier GoBack does not stop items
        // being added this time.
        _cts = new CancellationTokenSource();
        
        var userDetails = await _userDetailsQueryService.GetUserDetailsAsync();
        // ToBreachItemDto reads IsFreeUser to set IsAdvancedInfoShown, so items built before this
        // await completes carry the previous value.
        IsFreeUser = userDetails.GroupType == UserGroupType.Free;
        
        return true;
    }

    private async Task GoBack()
    {
        // Stops background additions to the lists before navigating away.
        _cts.Cancel();
        await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.DataBreachEmailListViewModel));
        // BreachInfo is still set after navigating, so the resulting GetBreachesSuccessMessage
        // also reloads this view's lists.
        await _messageBus.HandleAsync(new GetBreachesCommand());
    }

    private async Task LoadBreachesAsync()
    {
        // The resolved and unresolved subsets are reconciled one after the other, each against its
        // own bound collection.
        await SetResolvedBreaches(BreachInfo.Breaches.Where(s => s.Resolved));
        await SetUnResolvedBreaches(BreachInfo.Breaches.Where(s => !s.Resolved));
    }

    private void LoadProperties()
    {
        // Example: three breaches with Resolved true, false and false give IsResolvedBreachesExist
        // true, IsUnresolvedBreachesExist true and UnresolvedCount 2.
        IsResolvedBreachesExist = BreachInfo.Breaches.Any(s => s.Resolved);
        IsUnresolvedBreachesExist = BreachInfo.Breaches.Any(s => !s.Resolved);
        Email = BreachInfo.Email;
        UnresolvedCount = BreachInfo.Breaches.Count(s => !s.Resolved);
    }

    private async Task OpenPremiumContentDialog()
    {
        var viewModel = _viewModelLocator.GetViewModel<IPremiumContentDialogViewModel>();
        viewModel.Title = Resources.Properties.Resources.WantToSeeWhichDataWasLeaked;
        viewModel.Description = Resources.Properties.Resources.DataBreachAdvanceInfoPremiumDescription;
        viewModel.AnalyticsEvent = "DataBreachRemoveEmail Advanced Info";
        viewModel.Url = "https://vpn.example/get?utm_campaign=windows&utm_term=data_monitor";
        viewModel.DialogImage = PremiumDialogImage.DataBreachAdvancedInfo;
        await ShowDialog(viewModel);
    }

    private async Task RemoveEmailAsync()
    {
        // Removal goes ahead only when the confirmation dialog returns true; cancelling or closing
        // the dialog yields false.
        var result = await ShowDialog(ShowConfirmationDialog());
        if (result)
        {
            // Stops pending list additions before the email is removed; the null-conditional call
            // skips this when no load has created the source.
            _cts?.Cancel();
            await _busyStateService.SetBusyStateAsync();
            // The outcome arrives as EmailRemovedMessage or FailedToRemoveEmail, and both handlers
            // clear the busy state set just above.
            await _messageBus.HandleAsync(new RemoveEmail(BreachInfo.EmailId));
        }
    }

    private async Task ResolveBreach(BreachItemDto breachItemDto)
    {
        // The busy state set here is cleared by the FailedToResolveBreach handler, or by the
        // GetBreachesSuccessMessage handler after BreachResolved triggers a refresh.
        await _busyStateService.SetBusyStateAsync();
        await _messageBus.HandleAsync(new ResolveBreach(breachItemDto.Id));
    }

    /// <summary>
    /// Reconciles the bound collection by Id instead of replacing it. Items already shown with a
    /// matching Id keep their place and their old field values; only missing ones are removed and
    /// new ones appended.
    /// </summary>
    private async Task SetBreachesAsync(ObservableCollection<BreachItemDto> uiBreachesList, IEnumerable<BreachInfo> breaches)
    {
        var updatedBreachesList = breaches.Select(ToBreachItemDto).ToList();

        // Walks backwards so that each RemoveAt leaves the indices still to be visited unchanged.
        // Each removal runs on the dispatcher because the collection is bound to the view.
        for (var i = uiBreachesList.Count - 1; i >= 0; i--)
        {
            if (updatedBreachesList.All(l => l.Id != uiBreachesList[i].Id))
            {
                await _dispatcher.InvokeAsync(() => uiBreachesList.RemoveAt(i));
            }
        }
        
        // Example: the view holds Ids 1 and 2 and the update holds 2 and 3. The first pass removed
        // 1, this pass drops 2 from the update, and only 3 is left to add.
        for (var i = updatedBreachesList.Count - 1; i >= 0; i--)
        {
            if (uiBreachesList.Any(s => s.Id == updatedBreachesList[i].Id))
            {
                updatedBreachesList.RemoveAt(i);
            }
        }

        // Items are added one at a time at Background priority. TakeWhile stops as soon as the
        // cancellation source is cancelled, which can leave the list partly filled.
        foreach (var item in updatedBreachesList.TakeWhile(item => !_cts.IsCancellationRequested))
        {
            await _dispatcher.InvokeAsync(() => uiBreachesList.Add(item), DispatcherPriority.Background);
        }
    }

    private async Task SetResolvedBreaches(IEnumerable<BreachInfo> breaches)
    {
        await SetBreachesAsync(ResolvedBreachesList, breaches);
    }

    private async Task SetUnResolvedBreaches(IEnumerable<BreachInfo> breaches)
    {
        await SetBreachesAsync(UnresolvedBreachesList, breaches);
    }

    private IConfirmationDialogViewModel ShowConfirmationDialog()
    {
        var viewModel = _viewModelLocator.GetViewModel<IConfirmationDialogViewModel>();
        viewModel.Title = Resources.Properties.Resources.AreYouSure;
        viewModel.Description = Resources.Properties.Resources.RemoveEmailDescription;
        viewModel.ConfirmationButtonContent = Resources.Properties.Resources.Remove;
        viewModel.CancelButtonContent = Resources.Properties.Resources.Cancel;
        viewModel.DialogImage = ConfirmationDialogImage.DataBreachRemoveEmail;
        
        return viewModel;
    }

    private async Task<bool> ShowDialog(IModalDialogViewModel viewModel)
    {
        // Nullable because the dialog service returns bool?; a null result from a closed dialog is
        // turned into false below.
        bool? result = false;
        await _dispatcher.InvokeAsync(() =>
        {
            GrayOut = true;
            // Runs on the dispatcher thread and blocks that call until the modal dialog closes.
            // GrayOut stays true for exactly that span, letting the view dim itself behind the
            // dialog.
            result = _dialogService.ShowDialog(this, viewModel);
            GrayOut = false;
        });

        return result.GetValueOrDefault();
    }

    private void ShowResolvedBreaches()
    {
        // IsResolvedEnabled selects which of the two lists the view presents; the unresolved
        // command sets it back to false.
        IsResolvedEnabled = true;
    }

    private void ShowUnresolvedBreaches()
    {
        IsResolvedEnabled = false;
    }

    /// <summary>
    /// Each data-class field holds the matching string itself or null, compared exactly and
    /// case-sensitively. Example: DataClasses of email and password give Email "email", Password
    /// "password", the others null, and IsActionNeeded true. Every item shares this view model's
    /// resolve and premium-dialog commands.
    /// </summary>
    private BreachItemDto ToBreachItemDto(BreachInfo breachInfo)
    {
        return new BreachItemDto()
        {
            Id = breachInfo.Id,
            DateTime = breachInfo.BreachDate,
            Email = breachInfo.DataClasses.FirstOrDefault(s => s == "email"),
            UserName = breachInfo.DataClasses.FirstOrDefault(s => s == "username"),
            Password = breachInfo.DataClasses.FirstOrDefault(s => s == "password"),
            CreditCard = breachInfo.DataClasses.FirstOrDefault(s => s == "cc"),
            IdDocuments = breachInfo.DataClasses.FirstOrDefault(s => s == "id documents"),
            SocialSecurityNumber = breachInfo.DataClasses.FirstOrDefault(s => s == "ssn"),
            BreachName = breachInfo.Title,
            IsResolved = breachInfo.Resolved,
            UsersAffected = breachInfo.PwnCount,
            ResolveBreachCommand = ResolveBreachCommand,
            OpenPremiumDialogCommand = OpenPremiumDialogCommand,
            IsActionNeeded = !string.IsNullOrEmpty(breachInfo.DataClasses.FirstOrDefault(s => s == "password")) ||
                             !string.IsNullOrEmpty(breachInfo.DataClasses.FirstOrDefault(s => s == "cc")) ||
                             !string.IsNullOrEmpty(breachInfo.DataClasses.FirstOrDefault(s => s == "ssn")) ||
                             !string.IsNullOrEmpty(breachInfo.DataClasses.FirstOrDefault(s => s == "id documents")),
            IsAdvancedInfoShown = !IsFreeUser,
        };
    }
}
