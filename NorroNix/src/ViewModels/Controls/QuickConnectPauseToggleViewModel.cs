/*
 * Drives a tray pause toggle. One command opens or closes the pause options, a second publishes a
 * pause request for a chosen number of minutes, and a third asks for the pause dialog with its
 * set-time option selected. Both publishing paths close the options before sending, and the
 * chosen-time path also records an analytics event without waiting for it.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace NorroNix.ViewModels.Controls;

public class QuickConnectPauseToggleViewModel : ViewModelBase, IQuickConnectPauseToggleViewModel
{
    private bool _isPauseOptionsOpen;
    private ICommand _selectTimeCommand;
    private ICommand _setTimeInAppCommand;
    private readonly IAnalyticsService _analyticsService;
    private readonly IMessageBus _messageBus;

    public QuickConnectPauseToggleViewModel(IMessageBus messageBus,
                                            IAnalyticsService analyticsService)
    {
        _messageBus = messageBus;
        _analyticsService = analyticsService;

        // The command parameter is the pause length in minutes, so the binding must supply an int.
        SelectTimeCommand = new RelayCommand<int>(async (parameter) =>
        {
            await SelectTime(parameter);
        });

        SetTimeInAppCommand = new RelayCommand(async () =>
        {
            await SetTime();
        });

        OpenOptionsCommand = new RelayCommand(OpenOptions);
    }

    public bool IsPauseOptionsOpen
    {
        get => _isPauseOptionsOpen;
        set
        {
            if (_isPauseOptionsOpen == value)
                return;

            _isPauseOptionsOpen = value;
            RaisePropertyChanged();
        }
    }

    public ICommand OpenOptionsCommand { get; }

    public ICommand SelectTimeCommand
    {
        get => _selectTimeCommand;
        set
        {
            if (Equals(_selectTimeCommand, value))
                return;

            _selectTimeCommand = value;
            RaisePropertyChanged();
        }
    }

    public ICommand SetTimeInAppCommand
    {
        get => _setTimeInAppCommand;
        set
        {
            if (Equals(_setTimeInAppCommand, value))
                return;

            _setTimeInAppCommand = value;
            RaisePropertyChanged();
        }
    }

    private void OpenOptions()
    {
        IsPauseOptionsOpen = !IsPauseOptionsOpen;
    }

    /// <summary>
    /// Converts minutes to seconds for the message, so 15 becomes 900, while the analytics event
    /// keeps the minute value as text.
    /// </summary>
    private async Task SelectTime(int minutes)
    {
        int seconds = minutes * 60;

        IsPauseOptionsOpen = false;

        await _messageBus.PublishAsync(new PauseVpnConnectionMessage(seconds));

        // Runs fire-and-forget on the thread pool so analytics cannot delay the pause, and any
        // failure in that task goes unobserved here.
        _ = Task.Run(() => _analyticsService.RecordEvent(new AnalyticsEvent("tray_app_pause", new KeyValuePair<string, string>("PauseTime", minutes.ToString()))));
    }

    private async Task SetTime()
    {
        IsPauseOptionsOpen = false;

        // No pause length is sent on this path; IsSetTimeSelected is the only field set on the
        // message.
        await _messageBus.PublishAsync(new ShowPauseConnectionDialog()
        {
            IsSetTimeSelected = true
        });
    }
}
