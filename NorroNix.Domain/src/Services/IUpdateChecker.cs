using System.Threading.Tasks;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Checks for updates now and then every interval, in milliseconds.
    /// </summary>
    public interface IUpdateChecker
    {
        Task StartCheckingAsync(int interval);
    }
}
