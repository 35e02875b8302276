/*
 * Message carrying an entry name string, set at construction and still settable.
 */
namespace NorroNix.Domain.Messaging.Messages;

public class VpnDisconnectedMessage : IMessage
{
    public VpnDisconnectedMessage(string entryName)
    {
        EntryName = entryName;
    }

    public string EntryName { get; set; }
}
