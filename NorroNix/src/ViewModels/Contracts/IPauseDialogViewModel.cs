/*
 * Contract for a modal pause dialog: hours and minutes are separate ints, IsPauseInputValid is a
 * separate flag, and commands select or set a time, pause, disconnect or close.
 */
using NorroNix.ViewModels.Base;
using MvvmDialogs;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts;

public interface IPauseDialogViewModel : IViewModel, IModalDialogViewModel
{
    bool IsSetTimeSelected { get; set; }
    bool IsPauseInputValid { get; set; }
    int PauseHoursInput { get; set; }
    int PauseMinutesInput { get; set; }
    ICommand SelectTimeCommand { get; set; }
    ICommand SetTimeCommand { get; set; }
    ICommand DisconnectCommand { get; set; }
    ICommand PauseConnectionCommand { get; set; }
    ICommand CloseDialogCommand { get; set; }
}
