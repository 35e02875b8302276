/*
 * An asynchronous getter and setter pair for the analytics consent flag.
 */
using System.Threading.Tasks;

namespace NorroNix.Domain.Services
{
    public interface IConsentSettingsService
    {
        Task<bool> GetAnalyticsConsentGivenAsync();

        Task SetAnalyticsConsentGivenAsync(bool value);
    }
}
