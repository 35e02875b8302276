/*
 * Backs an information screen with two navigation commands and nothing to load. Each command
 * publishes a ViewModelMessage on the message bus, which is the only dependency.
 */
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Threading.Tasks;
using System.Windows.Input;

namespace NorroNix.ViewModels.TrackerBlocker;

public class TrackerBlockerInfoViewModel : ViewModelBase
{
    private readonly IMessageBus _messageBus;

    public TrackerBlockerInfoViewModel(IMessageBus messageBus)
    {
        _messageBus = messageBus;
        // Each RelayCommand wraps an async method, so running a command starts the publish and
        // returns without waiting for it to finish.
        BackCommand = new RelayCommand(async () => await GoBackToAssistant());
        OpenTrackerBlockerCommand = new RelayCommand(async () => await GoToTrackerBlocker());
    }

    public ICommand BackCommand { get; }

    public ICommand OpenTrackerBlockerCommand { get; }

    /// <summary>
    /// Always reports success at once, because this screen has no content to fetch.
    /// </summary>
    public Task<bool> LoadContentAsync() => Task.FromResult(true);

    private async Task GoBackToAssistant()
    {
        await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.AssistantViewModel));
    }

    private async Task GoToTrackerBlocker()
    {
        await _messageBus.PublishAsync(new ViewModelMessage(ViewModelEnum.AtlasShieldViewModel));
    }
}
