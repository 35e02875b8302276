using System.Threading.Tasks;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Reads the remote configuration now and then every interval, in milliseconds.
    /// </summary>
    public interface IRemoteConfigChecker
    {
        Task StartCheckingAsync(int interval);
    }
}
