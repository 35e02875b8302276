/*
 * An IMessage with no members; its type alone tells receivers what happened.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class CloseApplicationMessage : IMessage
    {
    }
}
