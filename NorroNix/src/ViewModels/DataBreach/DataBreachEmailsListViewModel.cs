/*
 * Keeps the data breach page's list of monitored email addresses in step with breach results from
 * the message bus. Initialize and each SignInSuccess send GetBreachesCommand. The resulting
 * GetBreachesSuccessMessage is handled by storing the breaches and rebuilding EmailList on the
 * dispatcher. Commands open dialogs through the dialog service, with GrayOut set while one is
 * shown. Free users get premium prompts instead of adding a second address or seeing advanced
 * info. LoadContentAsync reads the user group and may show the info dialog once.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using NorroNix.Dispatcher;
using NorroNix.Domain.Dto.Breaches;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.Dto;
using NorroNix.Navigation;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using NorroNix.ViewModels.Contracts.DataBreachContracts;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MvvmDialogs;

namespace NorroNix.ViewModels.DataBreach;

public class DataBreachEmailsListViewModel : ViewModelBase, IDataBreachEmailsListViewModel,
    IMessageHandler<GetBreachesSuccessMessage>, IMessageHandler<SignInSuccess>
{
    private readonly IDialogService _dialogService;
    private readonly IDispatcher _dispatcher;
    private readonly IMessageBus _messageBus;
    private readonly IOneTimeActionService _oneTimeActionService;
    private readonly IUserDetailsQueryService _userDetailsQueryService;
    private readonly IViewModelLocator _viewModelLocator;


    public DataBreachEmailsListViewModel(IDialogService dialogService, IViewModelLocator viewModelLocator,
        IMessageBus messageBus, IDispatcher dispatcher, IUserDetailsQueryService userDetailsQueryService,
        IOneTimeActionService oneTimeActionService)
    {
        _dialogService = dialogService;
        _viewModelLocator = viewModelLocator;
        _messageBus = messageBus;
        _dispatcher = dispatcher;
        _userDetailsQueryService = userDetailsQueryService;
        _oneTimeActionService = oneTimeActionService;

        // GoBackCommand, AddNewEmailCommand, AdvancedInfoCommand and UpgradeCommand wrap async
        // methods in async lambdas. The command returns at its first await.
        GoBackCommand = new RelayCommand(async () => { await GoBackToAssistant(); });
        GoToInfoViewCommand = new RelayCommand(OpenInfoDialog);
        // Each row's DTO passes itself as the parameter. OpenBreachesView runs on a thread-pool
        // task that is not awaited, so the command returns at once.
        OpenBreachesCommand = new RelayCommand<BreachEmailDto>(param => { Task.Run(() => OpenBreachesView(param)); });
        AddNewEmailCommand = new RelayCommand(async () => { await AddNewEmail(); });
        AdvancedInfoCommand = new RelayCommand(async () => { await EnableDisableAdvancedInfo(); });
        UpgradeCommand = new RelayCommand(async () => { await OpenUpgradeView(); });

        // GetBreachesSuccessMessage rebuilds the list, and SignInSuccess asks for breaches again.
        // Both are routed to the HandleAsync overloads below.
        _messageBus.Subscribe<GetBreachesSuccessMessage>(this);
        _messageBus.Subscribe<SignInSuccess>(this);
    }

    /// <summary>
    /// Fills the view with two sample addresses and fixed flags without any services. No commands
    /// are created and nothing subscribes to the message bus.
    /// </summary>
    public DataBreachEmailsListViewModel()
    {
        EmailList = new ObservableCollection<BreachEmailDto>(new[]
        {
            new BreachEmailDto
            {
                Email = "test@test.example"
            },
            new BreachEmailDto
            {
                Email = "sample@test.example"
            }
        });
        EmailExists = true;
        Breaches = new List<EmailBreaches>();
        IsFreeUser = true;
    }

    public ICommand AddNewEmailCommand { get; }

    public ICommand AdvancedInfoCommand
    {
        get => _advancedInfoCommand;
        set
        {
            if (Equals(_advancedInfoCommand, value)) return;
            _advancedInfoCommand = value;
            RaisePropertyChanged();
        }
    }

    public IList<EmailBreaches> Breaches
    {
        get => _breaches;
        set
        {
            if (Equals(_breaches, value)) return;
            _breaches = value;
            RaisePropertyChanged();
        }
    }

    public bool EmailExists
    {
        get => _emailExists;
        set
        {
            if (_emailExists == value) return;
            _emailExists = value;
            RaisePropertyChanged();
        }
    }

    public ObservableCollection<BreachEmailDto> EmailList
    {
        get => _emailList;
        set
        {
            if (Equals(_emailList, value)) return;
            _emailList = value;
            RaisePropertyChanged();
        }
    }

    public ICommand GoBackCommand { get; }

    public ICommand GoToInfoViewCommand { get; }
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
            if (_isFreeUser == value) return;
            _isFreeUser = value;
            RaisePropertyChanged();
        }
    }


    public ICommand OpenBreachesCommand { get; }

    public ICommand UpgradeCommand
    {
        get => _upgradeCommand;
        set
        {
            if (Equals(_upgradeCommand, value)) return;
            _upgradeCommand = value;
            RaisePropertyChanged();
        }
    }

    public async Task HandleAsync(GetBreachesSuccessMessage message)
    {
        Breaches = message.Breaches;
        // True when at least one entry carries a non-empty address. LoadContentAsync reads it to
        // decide on the info dialog.
        EmailExists = Breaches.Any(s => !string.IsNullOrEmpty(s.Email));

        // Skips the dispatcher call only when there is nothing to show and nothing to clear. If
        // breaches are empty but the list still holds rows, the rebuild runs and empties it.
        if (Breaches.Count == 0 && !EmailList.Any())
        {
            return;
        }

        await UpdateBreachEmailList(EmailList, Breaches);
    }

    public async Task HandleAsync(SignInSuccess message)
    {
        await _messageBus.HandleAsync(new GetBreachesCommand());
    }

    /// <summary>
    /// Results do not come back from this call. They arrive later as a GetBreachesSuccessMessage,
    /// and true is returned regardless of them.
    /// </summary>
    public override async Task<bool> Initialize()
    {
        await _messageBus.HandleAsync(new GetBreachesCommand());

        return true;
    }

    public override async Task<bool> LoadContentAsync()
    {
        var response = await _userDetailsQueryService.GetUserDetailsAsync(CancellationToken.None);
        IsFreeUser = response.GroupType == UserGroupType.Free;

        // EmailExists reflects only the last handled GetBreachesSuccessMessage and is false before
        // any arrives. The dialog is shown only when the action key is not yet completed and no
        // address exists.
        if (!await _oneTimeActionService.GetIsActionCompletedAsync("DataBreachInfoShown") &&
            !EmailExists)
        {
            await _messageBus.HandleAsync(new DataBreachInfoAction());
            // The info screen is a dialog; it opens once this page is shown.
            _ = _dispatcher.InvokeAsync(OpenInfoDialog);
            return true;
        }

        return true;
    }

    /// <summary>
    /// Synchronous despite its Task type: ShowMessageDialog returns only after the dialog closes,
    /// then a completed task is returned.
    /// </summary>
    private Task AddEmailDialog()
    {
        var dialog = _viewModelLocator.GetViewModel<IAddBreachesEmailDialogViewModel>();
        // Initialize gives DialogResult the start value that adding or closing toggles.
        dialog.Initialize();

        ShowMessageDialog(dialog);

        return Task.CompletedTask;
    }

    private async Task AddNewEmail()
    {
        var response = await _userDetailsQueryService.GetUserDetailsAsync(CancellationToken.None);

        // A free user with an empty list may add one address. A free user with any address gets
        // the premium prompt, and other groups always get the add dialog.
        if (response.GroupType == UserGroupType.Free && EmailList.Any())
        {
            await ShowPremiumEmailDialog();
        }
        else
        {
            await AddEmailDialog();
        }
    }

    private async Task EnableDisableAdvancedInfo()
    {
        var response = await _userDetailsQueryService.GetUserDetailsAsync(CancellationToken.None);

        // Only free users see a prompt; for other groups this command does nothing.
        if (response.GroupType == UserGroupType.Free)
        {
            await ShowPremiumDialog();
        }
    }

    private async Task GoBackToAssistant()
    {
        await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.AssistantViewModel));
    }

    private void OpenInfoDialog()
    {
        ShowMessageDialog(_viewModelLocator.GetViewModel<IDataBreachInfoViewModel>());
    }

    private async Task OpenBreachesView(BreachEmailDto breachEmailDto)
    {
        // Navigation is published first, then the matching breach entry. FirstOrDefault yields
        // null when no breach has the row's address.
        await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.DataBreachViewModel));
        await _messageBus.PublishAsync(
            new OpenBreachEmailMessage(Breaches.FirstOrDefault(s => s.Email == breachEmailDto.Email)));
    }

    private async Task OpenUpgradeView()
    {
        await _messageBus.PublishAsync(new OpenUpgradeDialogMessage());
    }

    /// <summary>
    /// The service's ShowDialog is modal and returns after the dialog closes, so GrayOut stays true
    /// exactly while it is open.
    /// </summary>
    private void ShowMessageDialog(IModalDialogViewModel viewModel)
    {
        GrayOut = true;
        _dialogService.ShowDialog(this, viewModel);
        GrayOut = false;
    }

    private async Task ShowPremiumDialog()
    {
        var dialog = _viewModelLocator.GetViewModel<IPremiumContentDialogViewModel>();
        // The advanced-info and add-email prompts share the URL but differ in title, description,
        // analytics event and image.
        dialog.Title = Resources.Properties.Resources.WantToSeeWhichDataWasLeaked;
        dialog.Description = Resources.Properties.Resources.DataBreachAdvanceInfoPremiumDescription;
        dialog.AnalyticsEvent = "DataBreachRemoveEmail Advanced Info";
        dialog.Url = "https://vendor.example/get?utm_campaign=windows&utm_term=data_monitor";
        dialog.DialogImage = PremiumDialogImage.DataBreachAdvancedInfo;

        // Sent through the dispatcher because this runs after an await in a command and may not be
        // on the UI thread.
        await _dispatcher.InvokeAsync(() => { ShowMessageDialog(dialog); });
    }

    private async Task ShowPremiumEmailDialog()
    {
        var dialog = _viewModelLocator.GetViewModel<IPremiumContentDialogViewModel>();
        dialog.Description = Resources.Properties.Resources.DataBreachEmailPremiumDescription;
        dialog.AnalyticsEvent = "DataBreachRemoveEmail Add Email";
        dialog.Url = "https://vendor.example/get?utm_campaign=windows&utm_term=data_monitor";
        dialog.Title = Resources.Properties.Resources.WantToAddMoreEmails;
        dialog.DialogImage = PremiumDialogImage.DataBreach;

        await _dispatcher.InvokeAsync(() => { ShowMessageDialog(dialog); });
    }

    /// <summary>
    /// BreachesCount counts only unresolved breaches. For example, three breaches with one resolved
    /// give 2. Each DTO shares OpenBreachesCommand so its row can invoke it.
    /// </summary>
    private BreachEmailDto ToBreachEmailDto(EmailBreaches breach)
    {
        return new BreachEmailDto
        {
            OpenBreachesCommand = OpenBreachesCommand, Email = breach.Email,
            BreachesCount = breach.Breaches.Count(s => !s.Resolved)
        };
    }

    private async Task UpdateBreachEmailList(ObservableCollection<BreachEmailDto> emailList,
        IList<EmailBreaches> breaches)
    {
        // Entries are sorted by address. For example, breaches for "b" and "a" produce rows a then
        // b. OrderBy is deferred, so mapping and sorting run when the loop enumerates it inside
        // the dispatcher call.
        var updatedBreachEmailList = breaches.Select(ToBreachEmailDto).ToList().OrderBy(s => s.Email);
        // Clearing first means removed addresses disappear. The clear and the adds run in one
        // dispatcher call, so two rebuilds close together cannot mix their entries.
        await _dispatcher.InvokeAsync(() =>
        {
            EmailList.Clear();
            foreach (var item in updatedBreachEmailList)
            {
                emailList.Add(item);
            }
        });
    }

    #region Private Fields

    private ICommand _advancedInfoCommand;

    /// <summary>
    /// Starts as an empty collection so HandleAsync can call Any on it before any result arrives.
    /// </summary>
    private ObservableCollection<BreachEmailDto> _emailList = new();

    /// <summary>
    /// Null until the first GetBreachesSuccessMessage, outside the parameterless constructor.
    /// </summary>
    private IList<EmailBreaches> _breaches;

    private bool _emailExists;

    private bool _isFreeUser;

    private bool _grayOut;

    private ICommand _upgradeCommand;

    #endregion
}
