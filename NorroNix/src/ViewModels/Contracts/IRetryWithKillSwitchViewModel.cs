/*
 * Retry view model that adds a read-only command for disabling the kill switch.
 */
using System.Windows.Input;
using NorroNix.ViewModels.Base;

namespace NorroNix.ViewModels.Contracts;

public interface IRetryWithKillSwitchViewModel : IRetryViewModel, IViewModel
{
    ICommand DisableKillSwitchCommand { get; }
    ICommand RetryCommand { get; set; }
}
