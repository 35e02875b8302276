/*
 * Adapts a SignInDialog window to the MvvmDialogs IWindow contract so the dialog service can set
 * its data context, owner and result and show it. Every member forwards to the single SignInDialog
 * created in the constructor.
 */
using System.Windows.Controls;
using NorroNix.Views;
using MvvmDialogs;

namespace NorroNix.Dialogs
{
    public class SignInCustomDialog : IWindow
    {
        private readonly SignInDialog _dialog;

        public SignInCustomDialog()
        {
            _dialog = new SignInDialog();
        }

        public object DataContext
        {
            get => _dialog.DataContext;
            set => _dialog.DataContext = value;
        }

        public bool? DialogResult
        {
            get => _dialog.DialogResult;
            set => _dialog.DialogResult = value;
        }

        public ContentControl Owner
        {
            get => _dialog.Owner;
            // The owner arrives as a ContentControl but the wrapped dialog needs a Window, so
            // passing a control that is not a Window throws InvalidCastException here.
            set => _dialog.Owner = (System.Windows.Window) value;
        }

        public void Show()
        {
            _dialog.Show();
        }

        public bool? ShowDialog()
        {
            return _dialog.ShowDialog();
        }
    }
}
