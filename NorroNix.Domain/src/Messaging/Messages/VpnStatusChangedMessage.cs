/*
 * The status is fixed at construction, while the server name is optional and can be set
 * afterwards.
 */
using NorroNix.Domain.Enums;

namespace NorroNix.Domain.Messaging.Messages;

public class VpnStatusChangedMessage : IMessage
{
    public VpnStatusChangedMessage(VpnStatus status)
    {
        Status = status;
    }

    public string ServerName { get; set; }

    public VpnStatus Status { get; }
}
