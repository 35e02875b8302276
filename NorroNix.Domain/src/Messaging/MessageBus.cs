/*
 * Routes each command to the single handler resolved from the DI container, and fans each message
 * out to handlers subscribed at runtime, grouped by message type. Commands go through HandleAsync,
 * which resolves ICommandHandler<T> on every call. PublishAsync awaits the subscribed handlers one
 * after another and logs any exception instead of rethrowing it, so a failure stops the remaining
 * handlers for that publish. Subscribe and Unsubscribe share the dictionary of per-type lists:
 * each list is locked while it changes, and its entry is removed once it is empty.
 */
using NorroNix.Domain.Messaging.Commands;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;

namespace NorroNix.Domain.Messaging;

internal class MessageBus : IMessageBus
{
    private readonly ILogger<MessageBus> _logger;
    private readonly IServiceProvider _serviceProvider;

    /// <summary>
    /// Values are typed as object so that one dictionary can hold handler lists for every T. Only
    /// Subscribe&lt;T&gt; adds to the list stored under typeof(T), which is why the cast in
    /// PublishAsync holds.
    /// </summary>
    private readonly ConcurrentDictionary<Type, IList<object>> _registeredMessageHandlers =
        new ConcurrentDictionary<Type, IList<object>>();

    public MessageBus(ILogger<MessageBus> logger, IServiceProvider serviceProvider)
    {
        _logger = logger;
        _serviceProvider = serviceProvider;
    }

    /// <summary>
    /// The method is not async, so the missing-handler exception is thrown straight to the caller
    /// rather than inside a returned task, and the handler's own task is passed back unawaited.
    /// </summary>
    public Task HandleAsync<T>(T command) where T : ICommand
    {
        var commandHandler = _serviceProvider.GetService<ICommandHandler<T>>();

        if (commandHandler == null)
        {
            throw new InvalidOperationException($"Can't handle command of type \"{typeof(T).Name}\", no command handlers registered.");
        }

        return commandHandler.HandleAsync(command);
    }

    public async Task PublishAsync<T>(T message) where T : IMessage
    {
        try
        {
            // The key is the generic argument T, not the runtime type of the message, so a derived
            // message published through a base-typed variable reaches only subscribers of the base
            // type.
            if (!_registeredMessageHandlers.TryGetValue(typeof(T), out var messageHandlers))
            {
                return;
            }

            // Walks a copy taken under the list's lock, so a handler that unsubscribes during the
            // publish does not make the next one be skipped.
            object[] handlers;
            lock (messageHandlers)
            {
                handlers = messageHandlers.ToArray();
            }

            foreach (var handler in handlers)
            {
                await ((IMessageHandler<T>)handler).HandleAsync(message);
            }
        }
        catch (Exception e)
        {
            // The exception is swallowed here, so callers of PublishAsync never see it.
            _logger.LogError($"Failed to publish message. {e.Message}{e.InnerException}");
        }
    }

    public void Subscribe<T>(IMessageHandler<T> messageHandler) where T : IMessage
    {
        IList<object> messageHandlers;

        // Loops because another thread may add or remove the entry between TryAdd and TryGetValue.
        // The inner List is locked while it changes, and a list that Unsubscribe dropped meanwhile
        // is put back.
        while (!_registeredMessageHandlers.TryGetValue(typeof(T), out messageHandlers))
        {
            _registeredMessageHandlers.TryAdd(typeof(T), new List<object>());
        }

        lock (messageHandlers)
        {
            messageHandlers.Add(messageHandler);
            _registeredMessageHandlers.TryAdd(typeof(T), messageHandlers);
        }
    }

    public void Unsubscribe<T>(IMessageHandler<T> messageHandler) where T : IMessage
    {
        if (!_registeredMessageHandlers.TryGetValue(typeof(T), out var messageHandlers))
        {
            return;
        }

        lock (messageHandlers)
        {
            // This compares references, so with duplicate subscriptions only the first match is
            // removed. A handler that is not in the list yields null, and Remove then changes
            // nothing.
            var handler = messageHandlers.FirstOrDefault(h => h == messageHandler);
            messageHandlers.Remove(handler);

            if (messageHandlers.Count == 0)
            {
                // This overload removes the entry only while it still maps to this same list, so a
                // list another thread has stored in the meantime is left in place.
                _registeredMessageHandlers.TryRemove(KeyValuePair.Create(typeof(T), messageHandlers));
            }
        }
    }
}
