/*
 * An empty IMessage: receivers act on its type, as it carries no data.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class CancelConnectionMessage : IMessage
    {
    }
}
