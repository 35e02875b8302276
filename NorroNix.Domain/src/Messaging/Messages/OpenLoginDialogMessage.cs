/*
 * An empty IMessage whose type is the whole content, with no payload.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class OpenLoginDialogMessage : IMessage
    {
    }
}
