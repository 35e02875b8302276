/*
 * Reports one error string as an IMessage; it is fixed once the constructor assigns it.
 */
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class EmailSendingFailed : IMessage
    {
        public EmailSendingFailed(string error)
        {
            Error = error;
        }

        public string Error { get; }
    }
}
