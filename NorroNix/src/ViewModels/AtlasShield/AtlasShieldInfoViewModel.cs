/*
 * Backs a modal info dialog whose only action is a close command that sets DialogResult to false,
 * which the MvvmDialogs layer can observe through the change notification.
 */
using NorroNix.ViewModels.Contracts.AtlasShield;
using GalaSoft.MvvmLight.Command;
using MvvmDialogs;
using System.Windows.Input;
using NorroNix.ViewModels.Base;

namespace NorroNix.ViewModels.AtlasShield;

public class AtlasShieldInfoViewModel : ViewModelBase, IAtlasShieldInfoViewModel, IModalDialogViewModel
{
    private bool? _dialogResult;

    public AtlasShieldInfoViewModel()
    {
        CloseCommand = new RelayCommand(() =>
        {
            DialogResult = false;
        });
    }

    public ICommand CloseCommand { get; }

    public bool? DialogResult
    {
        get => _dialogResult;
        set
        {
            // Returning early on an unchanged value means a repeated close raises no duplicate
            // notification.
            if (_dialogResult == value)
                return;

            _dialogResult = value;
            RaisePropertyChanged();
        }
    }
}
