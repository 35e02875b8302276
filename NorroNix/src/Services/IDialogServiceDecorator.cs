/*
 * Shows a modal dialog for view model type T under an owner, returning the MvvmDialogs-style bool?
 * result.
 */
using NorroNix.ViewModels.Base;
using MvvmDialogs;
using System.ComponentModel;

namespace NorroNix.Services
{
    public interface IDialogServiceDecorator
    {
        bool? ShowDialog<T>(INotifyPropertyChanged owner)
            where T : IViewModel;
    }
}
