/*
 * Backs the data breach info dialog. Its only action, CloseCommand, sets DialogResult to false,
 * and the setter raises change notification only when the value changes.
 */
using System.Windows.Input;
using NorroNix.ViewModels.Base;
using NorroNix.ViewModels.Contracts.DataBreachContracts;
using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels.DataBreach;

public class DataBreachInfoViewModel : ViewModelBase, IDataBreachInfoViewModel
{
    /// <summary>
    /// Null until CloseCommand runs.
    /// </summary>
    private bool? _dialogResult;

    public DataBreachInfoViewModel()
    {
        CloseCommand = new RelayCommand(() => { DialogResult = false; });
    }

    public ICommand CloseCommand { get; }

    public bool? DialogResult
    {
        get => _dialogResult;
        set
        {
            if (Equals(_dialogResult, value)) return;
            _dialogResult = value;
            RaisePropertyChanged();
        }
    }
}
