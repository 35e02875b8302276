/*
 * Immutable command carrying one contact-consent flag, fixed at construction, for whichever
 * handler receives it.
 */
namespace NorroNix.Domain.Messaging.Commands.Feedback;

public class SetFeedbackContactConsentCommand : ICommand
{
    public SetFeedbackContactConsentCommand(bool isFeedbackContactConsentGiven)
    {
        IsFeedbackContactConsentGiven = isFeedbackContactConsentGiven;
    }

    public bool IsFeedbackContactConsentGiven { get; }
}
