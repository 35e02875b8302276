/*
 * An IMessage with no members, so its type alone is the signal.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class BreachResolved : IMessage
    {
    }
}
