/*
 * Drives the dialog that suggests switching to WireGuard. Both commands first set DialogResult to
 * false, then record an analytics event with no attributes. The close command records the back
 * event. The settings command first publishes a ViewModelMessage asking for the settings view,
 * then records the proceed event. Neither path sets true, so the result alone does not tell a
 * caller which button was pressed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.ViewModels.Contracts;
using NorroNix.ViewModels.Base;
using GalaSoft.MvvmLight.Command;
using MvvmDialogs;

namespace NorroNix.ViewModels.TrackerBlocker
{
    public class SwitchToWireGuardDialogViewModel : ViewModelBase, ISwitchToWireGuardDialogViewModel
    {
        private readonly IAnalyticsService _analyticsService;
        private readonly IMessageBus _messageBus;
        private bool? _dialogResult;

        public SwitchToWireGuardDialogViewModel(IAnalyticsService analyticsService, IMessageBus messageBus)
        {
            _analyticsService = analyticsService;
            _messageBus = messageBus;
            // Each async method is started from a lambda because RelayCommand takes a plain
            // action, so Execute does not wait for the publish or the analytics call.
            GoToSettingsCommand = new RelayCommand(async () => await GoToSettings());
            CloseCommand = new RelayCommand(async () => await Close());
        }

        public ICommand CloseCommand { get; }

        public bool? DialogResult
        {
            get => _dialogResult;
            set => Set(ref _dialogResult, value);
        }

        public ICommand GoToSettingsCommand { get; }

        public Task<bool> LoadContentAsync()
        {
            return Task.FromResult(true);
        }

        private async Task Close()
        {
            DialogResult = false;
            await _analyticsService.RecordEvent(new AnalyticsEvent("switchtowireguard_view_back", Array.Empty<KeyValuePair<string, string>>()));
        }

        private async Task GoToSettings()
        {
            // The result is set before navigation is published, and the proceed event is recorded
            // only after the publish has completed.
            DialogResult = false;
            await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.SettingsViewModel));
            await _analyticsService.RecordEvent(new AnalyticsEvent("switchtowireguard_view_proceed", Array.Empty<KeyValuePair<string, string>>()));
        }
    }
}
