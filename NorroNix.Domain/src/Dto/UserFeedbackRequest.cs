/*
 * One feedback submission. The init-only properties can be set only during object initialization
 * and cannot change afterwards.
 */
using NorroNix.Domain.Enums;

namespace NorroNix.Domain.Dto
{
    public class UserFeedbackRequest
    {
        public string Feedback { get; init; }

        public bool IsFeedbackContactConsentGiven { get; init; }

        public bool IsProductResearchConsentGiven { get; init; }

        public FeedbackType Type { get; init; }
    }
}
