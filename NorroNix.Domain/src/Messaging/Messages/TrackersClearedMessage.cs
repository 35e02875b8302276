/*
 * Empty message that the tracker handler publishes after stored data is cleared.
 */
namespace NorroNix.Domain.Messaging.Messages;

public class TrackersClearedMessage : IMessage
{
}
