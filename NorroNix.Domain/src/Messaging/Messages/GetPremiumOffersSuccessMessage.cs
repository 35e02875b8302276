/*
 * Carries a concrete List of PremiumOfferDto as an IMessage. The getter is read-only, but the list
 * is the caller's instance and can still change.
 */
using System.Collections.Generic;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging.Base;

namespace NorroNix.Domain.Messaging.Messages
{
    public class GetPremiumOffersSuccessMessage : IMessage
    {
        public GetPremiumOffersSuccessMessage(List<PremiumOfferDto> premiumOffers)
        {
            PremiumOffers = premiumOffers;
        }

        public List<PremiumOfferDto> PremiumOffers { get; }
    }
}
