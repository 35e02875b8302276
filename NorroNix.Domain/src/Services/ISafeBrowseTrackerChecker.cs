/*
 * Contract for starting and stopping the periodic tracker check, with no arguments.
 */
namespace NorroNix.Domain.Services;

public interface ISafeBrowseTrackerChecker
{
    void StartChecking();

    void StopChecking();
}
