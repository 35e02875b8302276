/*
 * Wraps a single Server in an IMessage; the reference is fixed at construction and exposed
 * read-only.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class AutoConnectMessage : IMessage
    {
        public AutoConnectMessage(Server server)
        {
            Server = server;
        }

        public Server Server { get; }
    }
}
