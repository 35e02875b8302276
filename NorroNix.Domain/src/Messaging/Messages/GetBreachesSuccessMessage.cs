/*
 * Carries a list of EmailBreaches as an IMessage. The getter is read-only, but the stored list is
 * the caller's own instance and remains mutable.
 */
using System.Collections.Generic;
using NorroNix.Domain.Dto.Breaches;
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class GetBreachesSuccessMessage : IMessage
    {
        public GetBreachesSuccessMessage(IList<EmailBreaches> breaches)
        {
            Breaches = breaches;
        }
        
        public IList<EmailBreaches> Breaches { get; }
    }
}
