/*
 * A payload-free IMessage: a receiver learns everything from the type itself.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class BreachEmailAdded : IMessage
    {
    }
}
