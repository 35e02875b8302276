/*
 * Contract for a modal email-entry dialog with an Email text property and add and close commands.
 * The implementation must also handle BreachEmailAdded and FailedToAddBreachEmail messages.
 */
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.ViewModels.Base;
using MvvmDialogs;
using System.ComponentModel;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts.DataBreachContracts
{
    public interface IAddBreachesEmailDialogViewModel : Base.IViewModel, INotifyPropertyChanged, IModalDialogViewModel,
        IMessageHandler<BreachEmailAdded>,
        IMessageHandler<FailedToAddBreachEmail>
    {
        ICommand AddEmailCommand { get; }
        ICommand CloseDialogCommand { get; }
        string Email { get; set; }
    }
}
