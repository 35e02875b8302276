/*
 * Empty message with no data; its type alone is the signal.
 */
namespace NorroNix.Domain.Messaging.Messages.UserFeedback;

public class FailedToSendFeedbackMessage : IMessage
{
}
