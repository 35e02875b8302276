/*
 * Async handler for one command type. The contravariant T lets a handler of a base command type
 * accept derived commands.
 */
using System.Threading.Tasks;

namespace NorroNix.Domain.Messaging
{
    public interface ICommandHandler<in T> where T : ICommand
    {
        Task HandleAsync(T message);
    }
}
