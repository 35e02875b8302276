using System.Threading.Tasks;

namespace NorroNix.Domain.Messaging
{
    /// <summary>
    /// Represents a message handler.
    /// </summary>
    /// <typeparam name="T">The type of message being handled.</typeparam>
    public interface IMessageHandler<in T> where T : IMessage
    {
        /// <summary>
        /// Returns a task so the bus can await the handler.
        /// </summary>
        Task HandleAsync(T message);
    }
}
