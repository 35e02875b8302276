/*
 * Empty command requesting the consent states; it carries no arguments.
 */
namespace NorroNix.Domain.Messaging.Commands.Feedback;

public class GetFeedbackConsentsCommand : ICommand
{
}
