namespace NorroNix.Domain.Messaging.Messages
{
    /// <summary>
    /// Carries no data; the message type itself is the signal.
    /// </summary>
    public class DataLimitReached : IMessage
    {
        public DataLimitReached()
        {

        }
    }
}
