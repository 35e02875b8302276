/*
 * Handles login from the quick-connect tray view. The command publishes a message that maximizes
 * the quick-connect window, then one that opens the login dialog.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels;

public class QuickConnectLoginViewModel : ViewModelBase, ITrayLoginViewModel
{
    private readonly IMessageBus _messageBus;

    public QuickConnectLoginViewModel(IMessageBus messageBus)
    {
        _messageBus = messageBus;

        LoginCommand = new RelayCommand(async () => { await Login(); });
    }

    public ICommand LoginCommand { get; }

    private async Task Login()
    {
        // Each publish is awaited before the next one, so the maximize message is published before
        // the dialog request.
        await _messageBus.PublishAsync(new QuickConnectMaximizeMessage());
        await _messageBus.PublishAsync(new OpenLoginDialogMessage());
    }
}
