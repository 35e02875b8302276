/*
 * Carries one read-only boolean as an IMessage; the constructor fixes it and it never changes
 * afterward.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class NetworkStatusChangedMessage : IMessage
    {
        public NetworkStatusChangedMessage(bool isInternetUnreachable)
        {
            IsInternetUnreachable = isInternetUnreachable;
        }

        public bool IsInternetUnreachable { get; }
    }
}
