/*
 * A payload-free IMessage: its type carries all the information.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class ConnectionBlocked : IMessage
    {
    }
}
