/*
 * A data-free IMessage whose type alone tells receivers what happened.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class FailedToResolveBreach : IMessage
    {
    }
}
