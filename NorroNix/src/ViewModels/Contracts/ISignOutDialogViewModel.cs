/*
 * Contract for a modal sign-out confirmation dialog with back and sign-out commands. The
 * implementation must handle the UserSignedOut message.
 */
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.ViewModels.Base;
using MvvmDialogs;
using System.ComponentModel;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts
{
    public interface ISignOutDialogViewModel : Base.IViewModel, INotifyPropertyChanged, IModalDialogViewModel,
        IMessageHandler<UserSignedOut>
    {
        ICommand BackCommand { get; }
        /// <summary>
        /// Unlike BackCommand, this command has a public setter, so it can be replaced after the
        /// dialog view model is created.
        /// </summary>
        ICommand SignOutCommand { get; set; }
    }
}
