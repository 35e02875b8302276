/*
 * Declares a modal dialog view model that offers a cancel command and a reconnect command.
 */
using GalaSoft.MvvmLight;
using NorroNix.ViewModels.Base;
using MvvmDialogs;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts
{
    public interface IEnableTrackerBlockerDialogViewModel : IViewModel, IModalDialogViewModel
    {
        ICommand CancelCommand { get; }
        ICommand ReconnectCommand { get; }
    }
}
