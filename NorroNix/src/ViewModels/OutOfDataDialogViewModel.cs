/*
 * Drives the dialog reached when free data runs out. Loading subscribes to the bus, sends
 * GetDataCapLimitCommand and sets DialogResult to true. A DataCapLimitMessage from the bus reaches
 * HandleAsync, which stores the limit divided by 1000 in DataCapLimit. The referral and close
 * commands set DialogResult to false. The upgrade command opens a web page, records analytics and
 * flips the result, which after a load also gives false.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands.DataCap;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Messaging.Messages.DataCap;
using NorroNix.Domain.Services;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels;

public class OutOfDataDialogViewModel : ViewModelBase, IOutOfDataDialogViewModel,
    IMessageHandler<DataCapLimitMessage>
{
    private readonly IAnalyticsService _analyticsService;

    private readonly IBrowserService _browserService;

    private readonly IMessageBus _messageBus;

    private int _dataCapLimit;

    private bool? _dialogResult;

    /// <summary>
    /// This is the design-time constructor: the services, the bus and all commands stay null, and
    /// only the sample limit is set.
    /// </summary>
    public OutOfDataDialogViewModel()
    {
        LoadDesignTimeData();
    }

    public OutOfDataDialogViewModel(
        IAnalyticsService analyticsService,
        IBrowserService browserService,
        IMessageBus messageBus)
    {
        _analyticsService = analyticsService;
        _browserService = browserService;
        _messageBus = messageBus;

        OpenReferralViewCommand = new RelayCommand(OpenReferralView);
        UpgradeCommand = new RelayCommand(OpenWebPage);
        CloseCommand = new RelayCommand(Close);

        // Subscribing here lets cap messages be handled from construction on. LoadContentAsync
        // subscribes again before it requests the limit.
        messageBus.Subscribe(this);
    }

    public ICommand CloseCommand { get; }

    /// <summary>
    /// Gets or sets the data cap limit in gigabytes.
    /// </summary>
    public int DataCapLimit
    {
        get => _dataCapLimit;
        set
        {
            if (_dataCapLimit == value) return;

            Set(ref _dataCapLimit, value);

            RaisePropertyChanged(nameof(DataCapLimit));
        }
    }

    public bool? DialogResult
    {
        get => _dialogResult;
        set
        {
            if (_dialogResult == value) return;

            Set(ref _dialogResult, value);

            RaisePropertyChanged(nameof(DialogResult));
        }
    }

    public ICommand OpenReferralViewCommand { get; }

    public ICommand UpgradeCommand { get; }

    public Task HandleAsync(DataCapLimitMessage message)
    {
        // Integer division truncates, so 7500 gives 7 and 999 gives 0.
        DataCapLimit = message.DataCapLimit / 1000;
        return Task.CompletedTask;
    }

    public override async Task<bool> LoadContentAsync()
    {
        _messageBus.Subscribe(this);

        // The result of this call is not read. The limit reaches DataCapLimit only through
        // HandleAsync.
        await _messageBus.HandleAsync(new GetDataCapLimitCommand());

        // The result starts as true once loaded, and the action methods below set it to false.
        DialogResult = true;

        return true;
    }

    private void Close()
    {
        // Closing always ends in false, also before the load has set the result.
        DialogResult = false;
    }

    private void LoadDesignTimeData()
    {
        DataCapLimit = 7;
    }

    private void OpenReferralView()
    {
        _analyticsService.RecordEvent(new AnalyticsEvent("datacap_referral_open"));

        _messageBus.PublishAsync(new ViewModelMessage(Domain.Enums.ViewModelEnum.ReferralViewModel));

        DialogResult = false;
    }

    private void OpenWebPage()
    {
        _browserService.OpenBrowser("https://norronix.com/get?utm_campaign=windows&utm_term=data_cap_pop_up");

        // This blocks the calling thread for one second after the browser is opened and before the
        // event is recorded.
        Thread.Sleep(1000);

        _analyticsService.RecordEvent(new AnalyticsEvent("upgrade_datacap",
            new KeyValuePair<string, string>("source", "Out of free data dialog")));

        // Null stays null. Otherwise the value is negated, so the true set by LoadContentAsync
        // becomes false, and a false would become true.
        DialogResult = DialogResult switch
        {
            null => null,
            _ => !DialogResult
        };
    }
}
