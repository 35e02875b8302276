/*
 * Maps the main window's close and minimize buttons to bus messages, and unlike the quick-connect
 * control it offers no maximize command.
 */
using GalaSoft.MvvmLight.Command;
using System.Threading.Tasks;
using System.Windows.Input;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Messaging;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;

namespace NorroNix.ViewModels.Controls;

public class WindowMinimizeCloseControlModel : ViewModelBase, IWindowMinimizeCloseViewModel
{
    private readonly IMessageBus _messageBus;

    public WindowMinimizeCloseControlModel(IMessageBus messageBus)
    {
        _messageBus = messageBus;

        CloseButtonCommand = new RelayCommand(async () => { await CloseApplication(); });
        MinimizeButtonCommand = new RelayCommand(async () => { await Minimize(); });
    }

    public ICommand CloseButtonCommand { get; }
    public ICommand MinimizeButtonCommand { get; }

    /// <summary>
    /// Publishes CloseApplicationMessage; any shutdown work happens in whatever handles that
    /// message, not in this class.
    /// </summary>
    private async Task CloseApplication()
    {
        await _messageBus.PublishAsync(new CloseApplicationMessage());
    }

    private async Task Minimize()
    {
        await _messageBus.PublishAsync(new MinimizeApplicationMessage());
    }
}
