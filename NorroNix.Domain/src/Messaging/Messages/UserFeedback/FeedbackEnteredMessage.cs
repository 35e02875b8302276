/*
 * Immutable message carrying one flag, fixed at construction, that says whether to show the
 * tooltip.
 */
namespace NorroNix.Domain.Messaging.Messages.UserFeedback;

public class FeedbackEnteredMessage : IMessage
{
    public FeedbackEnteredMessage(bool showFeedbackTooltip)
    {
        ShowFeedbackTooltip = showFeedbackTooltip;
    }

    public bool ShowFeedbackTooltip { get; }
}
