/*
 * An IMessage with no members, so its type alone tells receivers what happened.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class PremiumQuickConnectDataContextMessage : IMessage
    {
    }
}
