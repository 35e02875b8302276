/*
 * A mutable IMessage whose only content is a settable Error string.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class FailedToDisableWireGuard : IMessage
    {
        public string Error { get; set; }
    }
}
