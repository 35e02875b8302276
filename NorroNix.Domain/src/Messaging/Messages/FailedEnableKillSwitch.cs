/*
 * A mutable IMessage with the same five settable properties as FailedChangeKillSwitchAddress in a
 * different order, all filled through setters.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class FailedEnableKillSwitch : IMessage
    {
        public string Error { get; set; }

        public string ServerIp { get; set; }

        public string NetworkInterfaceName { get; set; }

        public string HostAddress { get; set; }

        public bool ShowInfoWarning { get; set; }
    }
}
