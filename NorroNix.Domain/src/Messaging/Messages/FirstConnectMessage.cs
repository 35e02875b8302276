/*
 * An IMessage with one settable boolean, which stays false unless a sender sets it.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class FirstConnectMessage : IMessage
    {
        public bool ShowMessage { get; set; }
    }
}
