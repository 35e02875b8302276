namespace NorroNix.Domain.Messaging.Messages
{
    public class UsedDataMessage : IMessage
    {
        /// <summary>
        /// Stays zero unless set after construction, since the constructor leaves it untouched.
        /// </summary>
        public long UsedData { get; set; }

        public UsedDataMessage()
        {

        }
    }
}
