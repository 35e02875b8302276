/*
 * Starts and stops two separate timers: one started for a given server, and one for a pause of a
 * given duration.
 */
using NorroNix.Dto;

namespace NorroNix.Services
{
    public interface IActiveTimeUpdateService
    {
        void StopServerActiveTimer();
        void StartServerActiveTimer(ServerItemDto server);
        void StartPauseActiveTimer(int pauseDuration);
        void StopPauseActiveTimer();
    }
}
