/*
 * Carries one integer server id as an IMessage; the id stays settable after construction.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class BestConnectionInfoReceivedMessage : IMessage
    {
        public BestConnectionInfoReceivedMessage(int serverId)
        {
            ServerId = serverId;
        }

        public int ServerId { get; set; }
    }
}
