/*
 * Contract for a quick-connect pause toggle: an options-open flag, a command to open options, and
 * settable time commands.
 */
using NorroNix.ViewModels.Base;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts;

public interface IQuickConnectPauseToggleViewModel : IViewModel
{
    bool IsPauseOptionsOpen { get; set; }
    ICommand OpenOptionsCommand { get; }
    ICommand SelectTimeCommand { get; set; }
    ICommand SetTimeInAppCommand { get; set; }
}
