/*
 * A mutable IMessage with no constructor. Setters fill in its error, host address, interface name
 * and server IP strings and its warning flag.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class FailedChangeKillSwitchAddress : IMessage
    {
        public string Error { get; set; }

        public string HostAddress { get; set; }

        public string NetworkInterfaceName { get; set; }

        public string ServerIp { get; set; }

        public bool ShowInfoWarning { get; set; }
    }
}
