/*
 * An IMessage with no members; receivers react to its type alone.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class FailedToRemoveEmail : IMessage
    {
    }
}
