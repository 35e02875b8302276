using Timer = System.Timers.Timer;

namespace NorroNix.Domain.Services.Implementations;

/// <summary>
/// Reloads the server list every interval; the stored list publishes ServersUpdated when it
/// changes.
/// </summary>
internal class ServerListChecker : IServerListChecker
{
    private readonly IServerQueryService _serverQueryService;
    private Timer _timer;

    public ServerListChecker(IServerQueryService serverQueryService)
    {
        _serverQueryService = serverQueryService;
    }

    public void StartChecking(IList<Dto.Server> servers, int interval)
    {
        _timer?.Dispose();
        _timer = new Timer(interval) { AutoReset = true };
        _timer.Elapsed += async (sender, args) => await _serverQueryService.GetServersAsync();
        _timer.Start();
    }
}
