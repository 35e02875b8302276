/*
 * Decides from a UserDetailsDto whether connecting should be blocked, and reports the time the
 * block ends as a DateTime.
 */
using NorroNix.Domain.Dto;
using System;
using System.Threading.Tasks;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Connection blocker service.
    /// </summary>
    public interface IConnectionBlockerService
    {
        Task<DateTime> GetBlockedUntilAsync();

        Task<bool> ShouldConnectionBeBlockedAsync(UserDetailsDto userDetails);
    }
}
