/*
 * An IMessage without members; the type itself is the whole message.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class EmailRemovedMessage : IMessage
    {
    }
}
