/*
 * An IMessage with one settable boolean, which defaults to false when left unset.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class MinimizeCloseLoginMessage : IMessage
    {
        public bool ShouldMinimize { get; set; }
    }
}
