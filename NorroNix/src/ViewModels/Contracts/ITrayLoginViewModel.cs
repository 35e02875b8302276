/*
 * Contract for the tray login view model, which exposes just a login command.
 */
using NorroNix.ViewModels.Base;
using System.ComponentModel;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts
{
    public interface ITrayLoginViewModel : Base.IViewModel, INotifyPropertyChanged
    {
        ICommand LoginCommand { get; }
    }
}
