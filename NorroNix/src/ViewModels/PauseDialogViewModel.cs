/*
 * Backs a dialog for pausing or dropping the VPN connection. SelectTimeCommand takes a preset
 * minute count. SetTimeCommand marks a custom entry as chosen, whose hours and minutes setters
 * recompute IsPauseInputValid and which PauseConnectionCommand combines into one duration. Both
 * pause paths convert minutes to seconds, set DialogResult to true, await a
 * PauseVpnConnectionMessage on the bus and then record a vpn_pause event with the minutes on a
 * background task. DisconnectCommand also sets true and publishes DisconnectVpnMessage, while
 * CloseDialogCommand only sets false.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels;

public class PauseDialogViewModel : ViewModelBase, IPauseDialogViewModel
{
    private readonly IAnalyticsService _analyticsService;

    private readonly IMessageBus _messageBus;

    private bool? _dialogResult;

    private bool _isPauseInputValid;

    private bool _isSetTimeSelected;

    private int _pauseHoursInput;

    private int _pauseMinutesInput;

    private ICommand _closeDialogCommand;

    private ICommand _disconnectCommand;

    private ICommand _pauseConnectionCommand;

    private ICommand _selectTimeCommand;

    private ICommand _setTimeCommand;

    public PauseDialogViewModel(
        IMessageBus messageBus,
        IAnalyticsService analyticsService)
    {
        _messageBus = messageBus;
        _analyticsService = analyticsService;

        // The int parameter is the preset length in minutes. RelayCommand takes a plain action, so
        // the async lambda is not awaited and Execute returns at its first await.
        SelectTimeCommand = new RelayCommand<int>(async parameter => await SelectTime(parameter));
        SetTimeCommand = new RelayCommand(SetTime);
        PauseConnectionCommand = new RelayCommand(async () => await PauseConnection());
        DisconnectCommand = new RelayCommand(async () => await Disconnect());
        CloseDialogCommand = new RelayCommand(Close);
    }

    /// <summary>
    /// The parameterless constructor leaves the services and all commands null. IsSetTimeSelected
    /// is already false, so this assignment raises no notification.
    /// </summary>
    public PauseDialogViewModel()
    {
        IsSetTimeSelected = false;
    }

    public ICommand CloseDialogCommand
    {
        get => _closeDialogCommand;
        set
        {
            // Equals compares command instances, so assigning the same instance again raises no
            // notification. The other command setters follow the same rule.
            if (Equals(_closeDialogCommand, value))
            {
                return;
            }

            _closeDialogCommand = value;

            RaisePropertyChanged(nameof(CloseDialogCommand));
        }
    }

    public bool? DialogResult
    {
        get => _dialogResult;
        private set
        {
            if (_dialogResult == value)
            {
                return;
            }

            Set(ref _dialogResult, value);

            RaisePropertyChanged(nameof(DialogResult));
        }
    }

    public ICommand DisconnectCommand
    {
        get => _disconnectCommand;
        set
        {
            if (Equals(_disconnectCommand, value))
            {
                return;
            }

            _disconnectCommand = value;

            RaisePropertyChanged(nameof(DisconnectCommand));
        }
    }

    /// <summary>
    /// The hours and minutes setters recompute this value. It is true when at least one of the two
    /// fields is above zero.
    /// </summary>
    public bool IsPauseInputValid
    {
        get => _isPauseInputValid;
        set
        {
            if (_isPauseInputValid == value)
            {
                return;
            }

            Set(ref _isPauseInputValid, value);

            RaisePropertyChanged(nameof(IsPauseInputValid));
        }
    }

    /// <summary>
    /// Whether set time touch has been selected
    /// </summary>
    public bool IsSetTimeSelected
    {
        get => _isSetTimeSelected;
        set
        {
            if (_isSetTimeSelected == value)
            {
                return;
            }

            Set(ref _isSetTimeSelected, value);

            RaisePropertyChanged(nameof(IsSetTimeSelected));
        }
    }

    public ICommand PauseConnectionCommand
    {
        get => _pauseConnectionCommand;
        set
        {
            if (Equals(_pauseConnectionCommand, value))
            {
                return;
            }

            _pauseConnectionCommand = value;

            RaisePropertyChanged(nameof(PauseConnectionCommand));
        }
    }

    /// <summary>
    /// Gets or sets the hours input for setting VPN pause time 
    /// </summary>
    public int PauseHoursInput
    {
        get => _pauseHoursInput;
        set
        {
            if (_pauseHoursInput == value)
            {
                return;
            }

            // The field is stored before IsInputValid runs because that check reads
            // PauseHoursInput. Running it earlier would validate the old value.
            Set(ref _pauseHoursInput, value);

            IsPauseInputValid = IsInputValid();

            RaisePropertyChanged(nameof(PauseHoursInput));
        }
    }

    /// <summary>
    /// Gets or sets the minutes input for setting VPN pause time 
    /// </summary>
    public int PauseMinutesInput
    {
        get => _pauseMinutesInput;
        set
        {
            if (_pauseMinutesInput == value)
            {
                return;
            }

            Set(ref _pauseMinutesInput, value);

            // This follows the hours setter's order. With hours at 0, changing minutes from 0 to
            // 15 turns IsPauseInputValid from false to true before the minutes change is
            // announced.
            IsPauseInputValid = IsInputValid();

            RaisePropertyChanged(nameof(PauseMinutesInput));
        }
    }

    public ICommand SelectTimeCommand
    {
        get => _selectTimeCommand;
        set
        {
            if (Equals(_selectTimeCommand, value))
            {
                return;
            }

            _selectTimeCommand = value;

            RaisePropertyChanged(nameof(SelectTimeCommand));
        }
    }

    public ICommand SetTimeCommand
    {
        get => _setTimeCommand;
        set
        {
            if (Equals(_setTimeCommand, value))
            {
                return;
            }

            _setTimeCommand = value;

            RaisePropertyChanged(nameof(SetTimeCommand));
        }
    }

    private void Close()
    {
        // This is the only path that yields false. Every other action reports true.
        DialogResult = false;
    }

    private async Task Disconnect()
    {
        // Disconnect also reports true, so DialogResult alone does not tell a pause from a
        // disconnect.
        DialogResult = true;
        await _messageBus.PublishAsync(new DisconnectVpnMessage());
    }

    /// <summary>
    /// Check if Inputs are greater than zero
    /// </summary>
    /// <returns>True if any of the input is greater than 0</returns>
    private bool IsInputValid()
    {
        // Among non-negative values, zero in both fields is the only failing pair, so 0 h 1 min
        // and 2 h 0 min both pass.
        return PauseHoursInput > 0 || PauseMinutesInput > 0;
    }

    private async Task PauseConnection()
    {
        // For example, 1 h 30 min gives 90 minutes and 5400 seconds. The message carries the
        // seconds, while analytics gets the minutes as the text "90".
        int minutes = PauseHoursInput * 60 + PauseMinutesInput;
        int seconds = minutes * 60;

        // The result is set before the publish is awaited, so a view bound to DialogResult sees
        // true without waiting for the bus.
        DialogResult = true;
        await _messageBus.PublishAsync(
            new PauseVpnConnectionMessage(seconds));

        // Analytics runs on the thread pool and the task is discarded, so the command does not
        // wait for recording and failures there are not observed here.
        _ = Task.Run(() => _analyticsService.RecordEvent(
            new AnalyticsEvent("vpn_pause",
                new KeyValuePair<string, string>("PauseTime", minutes.ToString()))));
    }

    private async Task SelectTime(int minutes)
    {
        // For example, a 15-minute preset sends 900 seconds and records "15". This path does not
        // read the hours and minutes fields.
        int seconds = minutes * 60;

        DialogResult = true;
        await _messageBus.PublishAsync(
            new PauseVpnConnectionMessage(seconds));

        _ = Task.Run(() => _analyticsService.RecordEvent(
            new AnalyticsEvent("vpn_pause",
                new KeyValuePair<string, string>("PauseTime", minutes.ToString()))));
    }

    private void SetTime()
    {
        // This only marks the custom entry as chosen. Nothing is paused until
        // PauseConnectionCommand runs.
        IsSetTimeSelected = true;
    }
}
