/*
 * Immutable command wrapping one UserFeedbackRequest, which is fixed at construction and passed
 * along unchanged.
 */
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Messaging.Commands.Feedback;

public class SendFeedbackCommand : ICommand
{
    public SendFeedbackCommand(UserFeedbackRequest userFeedbackRequest)
    {
        UserFeedbackRequest = userFeedbackRequest;
    }

    public UserFeedbackRequest UserFeedbackRequest { get; }
}
