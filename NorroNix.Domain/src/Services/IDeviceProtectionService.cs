using System.Threading;
using System.Threading.Tasks;

namespace NorroNix.Domain.Services;

public interface IDeviceProtectionService
{
    /// <summary>
    /// Sends user verification link when user wants to protect another device using the same account.
    /// </summary>
    /// <param name="cancellationToken">Task cancellation token.</param>
    /// <returns>True if link was successfully sent, otherwise false.</returns>
    Task<bool> SendLinkAsync(CancellationToken cancellationToken);
}
