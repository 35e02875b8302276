/*
 * Contract for a view model that exposes only the window's close and minimize commands.
 */
using NorroNix.ViewModels.Base;
using System.ComponentModel;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts
{
    public interface IWindowMinimizeCloseViewModel : Base.IViewModel, INotifyPropertyChanged
    {
        ICommand CloseButtonCommand { get; }
        ICommand MinimizeButtonCommand { get; }
    }
}
