/*
 * Immutable message with two consent flags. The constructor takes contact consent first and
 * research consent second, so swapping the arguments silently swaps the values.
 */
namespace NorroNix.Domain.Messaging.Messages.UserFeedback;

public class FeedbackConsentsGivenStatusMessage : IMessage
{
    public FeedbackConsentsGivenStatusMessage(bool isFeedbackContactConsentGiven, bool isProductResearchConsentGiven)
    {
        IsProductResearchConsentGiven = isProductResearchConsentGiven;
        IsFeedbackContactConsentGiven = isFeedbackContactConsentGiven;
    }

    public bool IsFeedbackContactConsentGiven { get; }

    public bool IsProductResearchConsentGiven { get; }
}
