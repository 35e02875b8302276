/*
 * Holds the text, image and outcome of a two-button confirmation dialog for WPF binding. The
 * caller fills Title, Description, the button captions, DialogImage and InvertedButtons, and the
 * three commands then set DialogResult, which raises a change notification carrying the answer.
 * Each setter skips unchanged values, so no redundant notifications fire. InvertedButtons swaps
 * which button means true.
 */
using System;
using NorroNix.Domain.Enums;
using NorroNix.ViewModels.Contracts;
using GalaSoft.MvvmLight.Command;

namespace NorroNix.ViewModels.AtlasShield;

public class ConfirmationDialogViewModel : Base.ViewModelBase, IConfirmationDialogViewModel
{
    private string confirmationButtonContent;
    private string cancelButtonContent;
    private bool invertedButtons;
    private string description;
    private ConfirmationDialogImage dialogImage;
    private bool? dialogResult;
    private string title;

    public ConfirmationDialogViewModel()
    {
        ConfirmationButtonCommand = new RelayCommand(PrimaryAction);
        CancelButtonCommand = new RelayCommand(SecondaryAction);
        CloseDialogCommand = new RelayCommand(Close);
    }

    public System.Windows.Input.ICommand CancelButtonCommand { get; }

    public System.Windows.Input.ICommand CloseDialogCommand { get; }

    public string CancelButtonContent
    {
        get => cancelButtonContent;
        set
        {
            // Ordinal comparison means captions that differ only in case still count as changed.
            if (string.Equals(cancelButtonContent, value, StringComparison.Ordinal))
            {
                return;
            }

            cancelButtonContent = value;
            this.RaisePropertyChanged("CancelButtonContent");
        }
    }

    public System.Windows.Input.ICommand ConfirmationButtonCommand { get; }

    public string ConfirmationButtonContent
    {
        get => confirmationButtonContent;
        set
        {
            if (string.Equals(confirmationButtonContent, value, StringComparison.Ordinal))
            {
                return;
            }

            confirmationButtonContent = value;
            this.RaisePropertyChanged("ConfirmationButtonContent");
        }
    }

    public bool InvertedButtons
    {
        get => invertedButtons;
        set
        {
            if (invertedButtons == value)
            {
                return;
            }

            invertedButtons = value;
            this.RaisePropertyChanged("InvertedButtons");
        }
    }

    public string Description
    {
        get => description;
        set
        {
            if (string.Equals(description, value, StringComparison.Ordinal))
            {
                return;
            }

            description = value;
            this.RaisePropertyChanged("Description");
        }
    }

    public ConfirmationDialogImage DialogImage
    {
        get => dialogImage;
        set
        {
            if (dialogImage == value)
            {
                return;
            }

            dialogImage = value;
            this.RaisePropertyChanged("DialogImage");
        }
    }

    /// <summary>
    /// This stays null until a command runs, and its setter is private, so only the three commands
    /// decide the outcome. Because equal values are skipped, a second command that yields the same
    /// value raises no second notification.
    /// </summary>
    public bool? DialogResult
    {
        get => dialogResult;
        private set
        {
            if (dialogResult == value)
            {
                return;
            }

            dialogResult = value;
            this.RaisePropertyChanged("DialogResult");
        }
    }

    public string Title
    {
        get => title;
        set
        {
            if (string.Equals(title, value, StringComparison.Ordinal))
            {
                return;
            }

            title = value;
            this.RaisePropertyChanged("Title");
        }
    }

    /// <summary>
    /// With InvertedButtons false the confirm button yields true. With InvertedButtons true it
    /// yields false, and the cancel button yields true instead.
    /// </summary>
    private void PrimaryAction()
    {
        DialogResult = !InvertedButtons;
    }

    /// <summary>
    /// Closing the dialog always counts as a refusal, whatever InvertedButtons is set to.
    /// </summary>
    private void Close()
    {
        DialogResult = false;
    }

    private void SecondaryAction()
    {
        DialogResult = InvertedButtons;
    }
}
