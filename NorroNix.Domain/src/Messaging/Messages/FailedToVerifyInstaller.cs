/*
 * An empty IMessage: the type is the signal, with no payload.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class FailedToVerifyInstaller : IMessage
    {
    }
}
