using NorroNix.Domain.Messaging.Commands;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;

namespace NorroNix.Domain.Messaging;

/// <summary>
/// Commands each go to one handler resolved from DI. Messages fan out to the handlers subscribed at
/// run time for their exact type.
/// </summary>
internal class MessageBus : IMessageBus
{
    private readonly ILogger<MessageBus> _logger;
    private readonly IServiceProvider _serviceProvider;

    private readonly ConcurrentDictionary<Type, IList<object>> _registeredMessageHandlers =
        new ConcurrentDictionary<Type, IList<object>>();

    public MessageBus(ILogger<MessageBus> logger, IServiceProvider serviceProvider)
    {
        _logger = logger;
        _serviceProvider = serviceProvider;
    }

    public Task HandleAsync<T>(T command) where T : ICommand
    {
        var commandHandler = _serviceProvider.GetService<ICommandHandler<T>>();

        if (commandHandler == null)
        {
            // The message shows the literal letter T, not the actual command type name.
            throw new InvalidOperationException("Can't handle command of type \"T\", no command handlers registered.");
        }

        return commandHandler.HandleAsync(command);
    }

    public async Task PublishAsync<T>(T message) where T : IMessage
    {
        try
        {
            // Publishing with no subscribers does nothing. The first handler that throws stops the
            // rest, and the error is logged, not rethrown.
            if (!_registeredMessageHandlers.TryGetValue(typeof(T), out var messageHandlers))
            {
                return;
            }

            // Walks the list by index while it stays live, so subscriptions made during a publish
            // can be seen by the same loop.
            for (var i = 0; i < messageHandlers.Count; i++)
            {
                await ((IMessageHandler<T>)messageHandlers[i]).HandleAsync(message);
            }
        }
        catch (Exception e)
        {
            _logger.LogError($"Failed to publish message. {e.Message}{e.InnerException}");
        }
    }

    public void Subscribe<T>(IMessageHandler<T> messageHandler) where T : IMessage
    {
        IList<object> messageHandlers;

        // Loops because another thread may add or remove the entry between TryAdd and TryGetValue.
        // The inner List itself is not synchronised.
        while (!_registeredMessageHandlers.TryGetValue(typeof(T), out messageHandlers))
        {
            _registeredMessageHandlers.TryAdd(typeof(T), new List<object>());
        }

        messageHandlers.Add(messageHandler);
    }

    public void Unsubscribe<T>(IMessageHandler<T> messageHandler) where T : IMessage
    {
        if (!_registeredMessageHandlers.TryGetValue(typeof(T), out var messageHandlers))
        {
            return;
        }

        // Matches by reference; removing a handler that is not subscribed removes nothing.
        var handler = messageHandlers.FirstOrDefault(h => h == messageHandler);
        messageHandlers.Remove(handler);

        // An emptied list is dropped so that publishing to that type returns early.
        if (messageHandlers.Count == 0)
        {
            _registeredMessageHandlers.TryRemove(typeof(T), out _);
        }
    }
}
