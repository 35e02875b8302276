/*
 * Message with one init-only flag recording whether the VPN was connected.
 */
namespace NorroNix.Domain.Messaging.Messages;

public class QuitAppMessage : IMessage
{
    public bool IsVpnConnected { get; init; }
}
