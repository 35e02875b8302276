/*
 * Backs a view that offers to turn off the kill switch and retry the connection. The disable
 * command does not act directly: it publishes a confirmation dialog request on the message bus.
 * Only that dialog's primary-button callback disables the kill switch, runs the RetryCommand
 * assigned from outside, then sends a ReconnectVpnCommand. RetryCommand must therefore be set
 * before the user confirms.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using NorroNix.ViewModels.Contracts;
using NorroNix.ViewModels.Base;
using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels
{
    using NorroNix.Resources.Properties;

    public class RetryWithKillSwitchViewModel : ViewModelBase, IRetryWithKillSwitchViewModel
    {
        private readonly IKillSwitchService _killSwitchService;
        private readonly IMessageBus _messageBus;
        private ICommand _retryCommand;

        public RetryWithKillSwitchViewModel(IMessageBus messageBus, IKillSwitchService killSwitchService)
        {
            _messageBus = messageBus;
            _killSwitchService = killSwitchService;

            // RelayCommand takes a synchronous action, so the async method is started from a
            // lambda and Execute returns as soon as the first await yields, not after the dialog
            // request is published.
            DisableKillSwitchCommand = new RelayCommand(async () => await DisableKillSwitch());
        }
        public ICommand DisableKillSwitchCommand { get; }

        public ICommand RetryCommand
        {
            get => _retryCommand;
            set => Set(ref _retryCommand, value);
        }

        public Task<bool> LoadContentAsync()
        {
            // There is nothing to load, so success is reported with an already completed task.
            return Task.FromResult(true);
        }

        private async Task DisableKillSwitch()
        {
            var infoDialog = new InfoDialogRequested
            {
                Message = Resources.DisableKillSwitchWarningMessage,
                Title = Resources.DisableKillSwitch,
                PrimaryButtonContent = Resources.No,
                SecondaryButtonContent = Resources.Yes,
                InvertedButtons = true,
                PrimaryButtonCallback = async () =>
                {
                    await _killSwitchService.DisableKillSwitchAsync();
                    // The kill switch is disabled before retry and reconnect run. If RetryCommand
                    // is null, this line throws after the kill switch is already off and the
                    // reconnect is never sent.
                    RetryCommand.Execute(null);
                    await _messageBus.HandleAsync<ReconnectVpnCommand>(
                        new ReconnectVpnCommand());
                }
            };

            await _messageBus.PublishAsync(infoDialog).ConfigureAwait(false);
        }
    }
}
