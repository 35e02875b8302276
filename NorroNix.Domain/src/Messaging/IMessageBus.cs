/*
 * Separates messages from commands. Messages have publish, subscribe and unsubscribe operations
 * keyed on IMessageHandler instances. Commands have a single HandleAsync entry point.
 */
using System.Threading.Tasks;

namespace NorroNix.Domain.Messaging
{
    public interface IMessageBus
    {
        Task PublishAsync<T>(T message) where T : IMessage;

        void Subscribe<T>(IMessageHandler<T> messageHandler) where T : IMessage;

        void Unsubscribe<T>(IMessageHandler<T> messageHandler) where T : IMessage;

        Task HandleAsync<T>(T command) where T : ICommand;
    }
}
