/*
 * Immutable message carrying one state string, set at construction.
 */
namespace NorroNix.Domain.Messaging.Messages;

public class VpnStateChanged : IMessage
{
    public VpnStateChanged(string state)
    {
        State = state;
    }

    public string State { get; }
}
