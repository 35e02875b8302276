namespace NorroNix.Domain.Services
{
    /// <summary>
    /// How many limited offers are left; nothing reads it yet.
    /// </summary>
    public interface ILimitedOfferCountService
    {
    }
}
