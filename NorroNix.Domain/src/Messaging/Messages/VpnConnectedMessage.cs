/*
 * Immutable message carrying an entry name and a ConnectionInfo. Both are fixed at construction,
 * and neither can be replaced afterwards.
 */
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Messaging.Messages;

public class VpnConnectedMessage : IMessage
{
    public VpnConnectedMessage(string entryName, ConnectionInfo connectionInfo)
    {
        EntryName = entryName;
        ConnectionInfo = connectionInfo;
    }

    public string EntryName { get; }

    public ConnectionInfo ConnectionInfo { get; }
}
