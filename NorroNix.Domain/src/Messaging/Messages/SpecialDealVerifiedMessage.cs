/*
 * Immutable message carrying one SpecialDeal value, which is fixed at construction.
 */
using NorroNix.Domain.Enums;

namespace NorroNix.Domain.Messaging.Messages;

public class SpecialDealVerifiedMessage : IMessage
{
    public SpecialDealVerifiedMessage(SpecialDeal activeDeal)
    {
        ActiveDeal = activeDeal;
    }

    public SpecialDeal ActiveDeal { get; }
}
