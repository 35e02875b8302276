/*
 * An empty IMessage, where the type itself is the whole content.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class FailedToGetPremiumOffersMessage : IMessage
    {
    }
}
