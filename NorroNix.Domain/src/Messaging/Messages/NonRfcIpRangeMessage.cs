/*
 * An IMessage with no members, so the type alone is the signal.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class NonRfcIpRangeMessage : IMessage
    {
    }
}
