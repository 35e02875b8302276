/*
 * Contract for a modal message dialog with a title, message, close command and two captioned
 * buttons with commands. ChoiceToRememberType and DontShowThisMessageAgainChecked carry a
 * don't-show-again choice and its kind.
 */
using NorroNix.Domain.Enums;
using NorroNix.ViewModels.Base;
using MvvmDialogs;
using System.Windows.Input;



namespace NorroNix.ViewModels.Contracts;

public interface IMessageDialogViewModel : IViewModel, IModalDialogViewModel
{
    ICommand CloseDialogCommand { get; }
    bool InvertedButtons { get; set; }
    string Message { get; set; }
    ICommand PrimaryButtonCommand { get; }
    string PrimaryButtonContent { get; set; }
    ICommand SecondaryButtonCommand { get; }
    string SecondaryButtonContent { get; set; }
    ChoiceToRememberType ChoiceToRememberType { get; set; }
    bool DontShowThisMessageAgainChecked { get; set; }
    string Title { get; set; }

}
