/*
 * A mutable IMessage carrying a single settable Error string and nothing else.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class FailedToRunWireGuard : IMessage
    {
        public string Error { get; set; }
    }
}
