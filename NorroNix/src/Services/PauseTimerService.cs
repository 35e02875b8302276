/*
 * Publishes a ResumeVpnConnectionMessage on the bus when a pause of the requested length elapses.
 * AutoReset keeps its default, so the message repeats every interval until Stop is called.
 */
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using System.Timers;

namespace NorroNix.Services;

public class PauseTimerService : IPauseTimerService
{
    private readonly IMessageBus _messageBus;
    /// <summary>
    /// This initial timer is never started, so IsEnabled returns false until Start runs.
    /// </summary>
    private System.Timers.Timer _timer = new();

    public PauseTimerService(IMessageBus messageBus)
    {
        _messageBus = messageBus;
    }

    public bool IsEnabled()
    {
        return _timer.Enabled;
    }

    public Task Start(int pauseSeconds)
    {
        // The previous timer is stopped and released so it cannot resume early. Example: 90
        // seconds gives an Interval of 90000 ms.
        _timer.Stop();
        _timer.Dispose();
        _timer = new System.Timers.Timer { Interval = pauseSeconds * 1000 };
        _timer.Elapsed += TimerOnElapsed;
        _timer.Start();

        return Task.CompletedTask;
    }

    /// <summary>
    /// The handler is async void because it must match the Elapsed event signature, and it runs on
    /// a thread-pool thread.
    /// </summary>
    private async void TimerOnElapsed(object sender, ElapsedEventArgs e)
    {
        await _messageBus.PublishAsync(new ResumeVpnConnectionMessage());
    }

    public void Stop()
    {
        _timer.Stop();
    }
}
