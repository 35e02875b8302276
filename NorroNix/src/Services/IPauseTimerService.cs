/*
 * Pause timer: Start takes seconds and is async, Stop is synchronous, IsEnabled reports state.
 */
using System.Threading.Tasks;

namespace NorroNix.Services
{
    public interface IPauseTimerService
    {
        bool IsEnabled();
        Task Start(int pauseSeconds);

        void Stop();
    }
}
