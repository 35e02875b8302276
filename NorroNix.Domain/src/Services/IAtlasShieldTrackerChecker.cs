/*
 * A start and stop pair for checking. Both calls are synchronous and return nothing.
 */
namespace NorroNix.Domain.Services
{
    public interface IAtlasShieldTrackerChecker
    {
        void StartChecking();

        void StopChecking();
    }
}
