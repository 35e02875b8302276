/*
 * Wraps one EmailBreaches object in an IMessage; the reference is fixed at construction, but the
 * object itself is shared with the caller.
 */
using NorroNix.Domain.Dto.Breaches;
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class OpenBreachEmailMessage : IMessage
    {
        public OpenBreachEmailMessage(EmailBreaches emailBreaches)
        {
            EmailBreaches = emailBreaches;
        }

        public EmailBreaches EmailBreaches { get; }
    }
}
