/*
 * An empty IMessage: receivers see only its type, with no data.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class NavigateToProtocolsMessage : IMessage
    {
    }
}
