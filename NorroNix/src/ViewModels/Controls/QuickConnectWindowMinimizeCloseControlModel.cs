/*
 * Turns the quick-connect window's close, minimize and maximize buttons into bus messages. The
 * view model holds no window state, and the response to each message is left to whatever
 * subscribes to it.
 */
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;
using System.Threading.Tasks;
using System.Windows.Input;

namespace NorroNix.ViewModels.Controls;

public class QuickConnectWindowMinimizeCloseControlModel : ViewModelBase, IQuickConnectWindowMinimizeCloseViewModel
{
    private readonly IMessageBus _messageBus;

    public QuickConnectWindowMinimizeCloseControlModel(IMessageBus messageBus)
    {
        _messageBus = messageBus;

        // Async lambdas passed to RelayCommand become async void, so each command returns before
        // publishing finishes and exceptions are not handed back to the invoker.
        CloseButtonCommand = new RelayCommand(async () => { await CloseQuickConnectMenu(); });
        MinimizeButtonCommand = new RelayCommand(async () => { await Minimize(); });
        MaximizeButtonCommand = new RelayCommand(async () => { await Maximize(); });
    }

    public ICommand CloseButtonCommand { get; }
    public ICommand MaximizeButtonCommand { get; }
    public ICommand MinimizeButtonCommand { get; }

    /// <summary>
    /// Closes only the quick-connect menu, using a different message from the main window's
    /// CloseApplicationMessage.
    /// </summary>
    private async Task CloseQuickConnectMenu()
    {
        await _messageBus.PublishAsync(new CloseQuickConnectMenuMessage());
    }

    private async Task Maximize()
    {
        await _messageBus.PublishAsync(new QuickConnectMaximizeMessage());
    }

    private async Task Minimize()
    {
        await _messageBus.PublishAsync(new QuickConnectMinimizeMessage());
    }
}
