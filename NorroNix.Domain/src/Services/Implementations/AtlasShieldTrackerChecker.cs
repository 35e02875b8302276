/*
 * Polls for trackers on a repeating timer, sending a get-trackers command through the message bus
 * each time it fires. Start replaces any running timer, and stop disposes the timer and clears the
 * field, so a null timer means no check is running.
 */
using System;
using System.Timers;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Services;
using Timer = System.Timers.Timer;

namespace NorroNix.Domain.Services.Implementations;

internal class AtlasShieldTrackerChecker : IAtlasShieldTrackerChecker, ISafeBrowseTrackerChecker
{
    private readonly IMessageBus _messageBus;
    /// <summary>
    /// The timer interval is in milliseconds, so ticks come two minutes apart.
    /// </summary>
    private readonly int _interval = 120_000;
    private Timer _timer = null;

    public AtlasShieldTrackerChecker(IMessageBus messageBus)
    {
        _messageBus = messageBus;
    }

    public void StartChecking()
    {
        // A running timer is stopped first, so a second start does not leave it firing.
        StopChecking();
        _timer = new(_interval) { AutoReset = true };
        _timer.Elapsed += TimerOnElapsed;
        _timer.Start();
    }

    public void StopChecking()
    {
        // Stopping when nothing was started, or stopping twice, does nothing.
        if (_timer == null)
        {
            return;
        }

        _timer.Stop();
        _timer.Dispose();
        _timer = null;
    }

    private async void TimerOnElapsed(object sender, ElapsedEventArgs e)
    {
        await _messageBus.HandleAsync(new GetTrackersCommand());
    }
}
