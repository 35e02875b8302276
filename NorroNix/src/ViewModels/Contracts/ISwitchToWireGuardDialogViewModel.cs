/*
 * Declares a modal dialog view model with commands to open settings or close.
 */
using GalaSoft.MvvmLight;
using NorroNix.ViewModels.Base;
using MvvmDialogs;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts
{
    public interface ISwitchToWireGuardDialogViewModel : IViewModel, IModalDialogViewModel
    {
        ICommand GoToSettingsCommand { get; }
        ICommand CloseCommand { get; }
    }
}
