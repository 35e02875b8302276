/*
 * A mutable IMessage holding an error string and a boolean flag, both set after construction.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class FailedDisableKillSwitch : IMessage
    {
        public string Error { get; set; }

        public bool ShowInfoWarning { get; set; }
    }
}
