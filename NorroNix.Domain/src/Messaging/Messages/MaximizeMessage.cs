/*
 * An empty message, not a command; subscribers react to its type alone.
 */
namespace NorroNix.Domain.Messaging.Messages;

public class MaximizeMessage : IMessage
{
}
