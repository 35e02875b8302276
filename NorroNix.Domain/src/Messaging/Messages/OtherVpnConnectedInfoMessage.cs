/*
 * A mutable IMessage carrying a single adapter name string, which is null unless set.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class OtherVpnConnectedInfoMessage : IMessage
    {
        public string AdapterName { get; set; }
    }
}
