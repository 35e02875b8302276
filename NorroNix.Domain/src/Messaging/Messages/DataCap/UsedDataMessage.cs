/*
 * Message with one settable 64-bit count of used data.
 */
namespace NorroNix.Domain.Messaging.Messages.DataCap;

public class UsedDataMessage : IMessage
{
    public long UsedData { get; set; }
}
