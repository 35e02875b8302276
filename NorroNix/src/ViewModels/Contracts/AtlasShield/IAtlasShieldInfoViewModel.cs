/*
 * Contract for a modal dialog view model that raises property-change notifications and whose only
 * own member is a command that closes it.
 */
using NorroNix.ViewModels.Base;
using MvvmDialogs;
using System.ComponentModel;
using System.Windows.Input;

namespace NorroNix.ViewModels.Contracts.AtlasShield
{
    public interface IAtlasShieldInfoViewModel : Base.IViewModel, INotifyPropertyChanged, IModalDialogViewModel
    {
        ICommand CloseCommand { get; }
    }
}
