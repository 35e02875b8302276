/*
 * An empty IMessage: receivers see only its type, with no payload.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class ClosingDialog : IMessage
    {
    }
}
