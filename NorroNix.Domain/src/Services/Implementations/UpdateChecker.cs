/*
 * Sends an update check command at once and then again after each interval, restarting a one-shot
 * timer only after each check completes. If a check throws, the timer is not restarted.
 */
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using System.Timers;
using Timer = System.Timers.Timer;

namespace NorroNix.Domain.Services.Implementations;

internal class UpdateChecker : IUpdateChecker
{
    private readonly IMessageBus _messageBus;

    private Timer _timer;

    public UpdateChecker(IMessageBus messageBus)
    {
        _messageBus = messageBus;
    }

    public Task StartCheckingAsync(int interval)
    {
        // The interval is in milliseconds.
        _timer = new Timer(interval) { AutoReset = false };
        _timer.Elapsed += async (sender, args) => await CheckForUpdate();
        return CheckForUpdate();
    }

    private async Task CheckForUpdate()
    {
        await _messageBus.HandleAsync(new CheckForUpdate(false));
        _timer.Start();
    }
}
