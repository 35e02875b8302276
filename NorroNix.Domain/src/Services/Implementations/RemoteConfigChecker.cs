/*
 * Sends GetRemoteConfigurationCommand through the message bus once immediately and then on a
 * repeating timer; the returned task covers only that first request.
 */
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using Timer = System.Timers.Timer;

namespace NorroNix.Domain.Services.Implementations;

/// <summary>
/// Asks for the remote configuration right away and then again after every interval.
/// </summary>
internal class RemoteConfigChecker : IRemoteConfigChecker
{
    private readonly IMessageBus _messageBus;

    private Timer _timer;

    public RemoteConfigChecker(IMessageBus messageBus)
    {
        _messageBus = messageBus;
    }

    public Task StartCheckingAsync(int interval)
    {
        _timer = new Timer(interval) { AutoReset = true };
        // Each tick sends the command again, every interval milliseconds, and nothing awaits it.
        _timer.Elapsed += async (sender, args) => await _messageBus.HandleAsync(new GetRemoteConfigurationCommand());
        _timer.Start();
        return _messageBus.HandleAsync(new GetRemoteConfigurationCommand());
    }
}
