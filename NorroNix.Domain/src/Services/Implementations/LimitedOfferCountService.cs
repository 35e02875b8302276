namespace NorroNix.Domain.Services.Implementations;

/// <summary>
/// Registered for the limited offers, which nothing counts yet.
/// </summary>
internal class LimitedOfferCountService : ILimitedOfferCountService
{
}
