/*
 * Tracks how long one server has been connected and counts down a pause, writing both as formatted
 * strings onto the shared ServerItemDto. Two timers tick at the same interval. One counts
 * connected seconds up into ActiveTime, and the other counts the pause duration down into
 * PauseTime. StartServerActiveTimer attaches the server that both timers write to, and
 * StartPauseActiveTimer writes only to whatever server is attached. Stopping the connection timer
 * keeps the server attached while it is paused, so the pause countdown can go on updating it.
 */
using System.Timers;
using Timer = System.Timers.Timer;
using NorroNix.Dto;
using NorroNix.Enums;
using NorroNix.Extensions;

namespace NorroNix.Services;

public class ActiveTimeUpdateService : IActiveTimeUpdateService
{
    private readonly Timer _pauseTimer;
    private readonly Timer _timer;
    private int _connectedSeconds;
    private ServerItemDto _connectedServer;
    private int _pauseDuration;
    
    /// <summary>
    /// The interval is in milliseconds, so the default of 1000 gives one tick per second on both
    /// timers.
    /// </summary>
    public ActiveTimeUpdateService(int interval = 1000)
    {
        _connectedServer = new ServerItemDto();
        _timer = new Timer { Interval = interval, AutoReset = true };
        _pauseTimer = new Timer { Interval = interval, AutoReset = true };
        _pauseTimer.Elapsed += PauseTimerElapsed;
        _timer.Elapsed += TimerElapsed;
    }

    public void StartPauseActiveTimer(int pauseDuration)
    {
        if (_connectedServer is null)
        {
            return;
        }
        _pauseDuration = pauseDuration;
        _connectedServer.PauseTime = pauseDuration.ToActiveTime();
        _pauseTimer.Start();
    }
    
    public void StartServerActiveTimer(ServerItemDto server)
    {
        if (server == null)
        {
            return;
        }
        
        // The count is reset before the server is attached, so a reconnect starts again at zero
        // and the first tick shows one second.
        _connectedSeconds = 0;
        server.ConnectionState = ButtonState.Connected;
        server.ActiveTime = "00:00:00";
        _connectedServer = server;
        _timer.Start();
    }

    public void StopServerActiveTimer()
    {
        _timer.Stop();
        if (_connectedServer is null)
        {
            return;
        }

        if (!_connectedServer.IsPaused)
        {
            _connectedServer = null;
        }
    }

    public void StopPauseActiveTimer()
    {
        _pauseTimer.Stop();
    }
    
    private void PauseTimerElapsed(object sender, ElapsedEventArgs e)
    {
        // Counts down once per tick until StopPauseActiveTimer is called; a tick that lands after
        // the server was cleared writes nothing.
        _pauseDuration--;
        _connectedServer?.PauseTime = _pauseDuration.ToActiveTime();
    }
    
    private void TimerElapsed(object sender, ElapsedEventArgs e)
    {
        // System.Timers.Timer raises Elapsed on a thread-pool thread, so ActiveTime is set off the
        // UI thread.
        _connectedSeconds++;
        _connectedServer?.ActiveTime = _connectedSeconds.ToActiveTime();
    }

}
