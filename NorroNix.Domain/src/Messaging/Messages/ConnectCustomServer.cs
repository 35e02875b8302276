/*
 * Wraps one Server in an IMessage; the constructor fixes it and a getter exposes it.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class ConnectCustomServer : IMessage
    {
        public ConnectCustomServer(Server server)
        {
            Server = server;
        }

        public Server Server { get; }
    }
}
