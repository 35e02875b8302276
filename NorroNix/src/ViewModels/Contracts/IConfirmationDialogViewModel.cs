/*
 * Contract for a modal confirmation dialog: the caller sets title, description, image and both
 * button captions, and gets confirm, cancel and close commands. DialogResult comes from
 * IModalDialogViewModel.
 */
using NorroNix.Domain.Enums;
using NorroNix.ViewModels.Base;
using MvvmDialogs;
using System.Windows.Input;



namespace NorroNix.ViewModels.Contracts;

public interface IConfirmationDialogViewModel : IViewModel, IModalDialogViewModel
{
    string Description { get; set; }
    ICommand CancelButtonCommand { get; }
    ConfirmationDialogImage DialogImage { get; set; }
    ICommand CloseDialogCommand { get; }
    ICommand ConfirmationButtonCommand { get; }
    string Title { get; set; }
    string CancelButtonContent { get; set; }
    string ConfirmationButtonContent { get; set; }

    /// <summary>
    /// Flag on the layout of the two buttons, set by the caller along with their captions.
    /// </summary>
    bool InvertedButtons { get; set; }

}
