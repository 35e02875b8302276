/*
 * A payload-free IMessage: receivers learn everything from its type.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class FailedToDownloadInstaller : IMessage
    {
    }
}
