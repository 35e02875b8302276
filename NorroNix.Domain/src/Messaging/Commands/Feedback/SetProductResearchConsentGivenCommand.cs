/*
 * Immutable command carrying one product-research consent flag, fixed at construction, for
 * whichever handler receives it.
 */
namespace NorroNix.Domain.Messaging.Commands.Feedback;

public class SetProductResearchConsentGivenCommand : ICommand
{
    public SetProductResearchConsentGivenCommand(bool isProductResearchConsentGiven)
    {
        IsProductResearchConsentGiven = isProductResearchConsentGiven;
    }

    public bool IsProductResearchConsentGiven { get; }
}
