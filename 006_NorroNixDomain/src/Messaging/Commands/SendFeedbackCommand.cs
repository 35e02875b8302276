using NorroNix.Domain.Messaging;

namespace NorroNix.Domain.Messaging.Commands;

/// <summary>
/// Carries the feedback text plus two separate consent flags, stored as given.
/// </summary>
public class SendFeedbackCommand : ICommand
{
    public string Feedback { get; }

    public bool IsFeedbackContactConsentGiven { get; }

    public bool IsProductResearchConsentGiven { get; }

    public SendFeedbackCommand(string feedback, bool isFeedbackContactConsentGiven, bool isProductResearchConsentGiven)
    {
        Feedback = feedback;
        IsFeedbackContactConsentGiven = isFeedbackContactConsentGiven;
        IsProductResearchConsentGiven = isProductResearchConsentGiven;
    }
}
