/*
 * Holds the answer of the dialog that asks whether to enable the tracker blocker. The two commands
 * only set DialogResult, false for cancel and true for reconnect. Because the setter is private,
 * these commands are the only way the value changes, and Set raises the change notification for
 * bindings.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using NorroNix.ViewModels.Contracts;
using NorroNix.ViewModels.Base;
using GalaSoft.MvvmLight.Command;
using MvvmDialogs;

namespace NorroNix.ViewModels.TrackerBlocker
{
    public class EnableTrackerBlockerDialogViewModel : ViewModelBase, IEnableTrackerBlockerDialogViewModel
    {
        /// <summary>
        /// Stays null until one of the two commands runs.
        /// </summary>
        private bool? _dialogResult;

        public EnableTrackerBlockerDialogViewModel()
        {
            CancelCommand = new RelayCommand(Cancel);
            ReconnectCommand = new RelayCommand(Reconnect);
        }

        public ICommand CancelCommand { get; }

        public bool? DialogResult
        {
            get => _dialogResult;
            private set => Set(ref _dialogResult, value);
        }

        public ICommand ReconnectCommand { get; }

        public Task<bool> LoadContentAsync()
        {
            return Task.FromResult(true);
        }

        private void Cancel()
        {
            DialogResult = false;
        }

        private void Reconnect()
        {
            DialogResult = true;
        }
    }
}
