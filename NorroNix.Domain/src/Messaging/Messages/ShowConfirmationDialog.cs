/*
 * Mutable message describing a dialog: title, description, button texts, image and layout flags.
 * It also holds optional async callbacks for the primary and secondary buttons, and either
 * callback may stay null.
 */
using NorroNix.Domain.Enums;

namespace NorroNix.Domain.Messaging.Messages;

public class ShowConfirmationDialog : IMessage
{
    public string CancelButtonContent { get; set; }

    public string ConfirmationButtonContent { get; set; }

    public bool InvertedButtons { get; set; }

    public string Description { get; set; }

    public ConfirmationDialogImage DialogImage { get; set; }

    public string DialogTitle { get; set; }

    public Func<Task>? PrimaryButtonCallback { get; set; }

    public Func<Task>? SecondaryButtonCallback { get; set; }

    public bool DoNotShowBusyState { get; set; }
}
