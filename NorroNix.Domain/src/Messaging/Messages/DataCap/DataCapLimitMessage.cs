/*
 * Immutable message carrying a single integer limit, set in the constructor.
 */
namespace NorroNix.Domain.Messaging.Messages.DataCap;

public class DataCapLimitMessage : IMessage
{
    public DataCapLimitMessage(int dataCapLimit)
    {
        DataCapLimit = dataCapLimit;
    }

    public int DataCapLimit { get; }
}
