/*
 * Contract for the close, minimize and maximize button commands of a quick-connect window.
 */
using NorroNix.ViewModels.Base;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts;

public interface IQuickConnectWindowMinimizeCloseViewModel : IViewModel
{
    ICommand CloseButtonCommand { get;  }
    ICommand MinimizeButtonCommand { get; }
    ICommand MaximizeButtonCommand { get; }
}
