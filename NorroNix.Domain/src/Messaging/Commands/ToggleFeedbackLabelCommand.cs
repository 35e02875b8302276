/*
 * Immutable command carrying one show-or-hide flag for the label.
 */
namespace NorroNix.Domain.Messaging.Commands;

public class ToggleFeedbackLabelCommand : ICommand
{
    public ToggleFeedbackLabelCommand(bool showLabel)
    {
        ShowLabel = showLabel;
    }

    public bool ShowLabel { get; }
}
