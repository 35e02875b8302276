/*
 * Contract for a modal information dialog that raises property-change notifications and exposes a
 * single close command.
 */
using NorroNix.ViewModels.Base;
using MvvmDialogs;
using System.ComponentModel;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts.DataBreachContracts
{
    public interface IDataBreachInfoViewModel : Base.IViewModel, INotifyPropertyChanged, IModalDialogViewModel
    {
        ICommand CloseCommand { get; }
    }
}
