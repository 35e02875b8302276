/*
 * A data-free IMessage: the type carries all the information.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class ProtectDevicesLinkSendingFailedMessage : IMessage
    {
    }
}
