/*
 * Message holding a reference to a server list, which also stays replaceable.
 */
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Messaging.Messages;

public class ServersUpdated : IMessage
{
    public ServersUpdated(IList<Server> servers)
    {
        Servers = servers;
    }

    public IList<Server> Servers { get; set; }
}
