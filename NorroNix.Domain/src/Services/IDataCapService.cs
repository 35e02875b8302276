/*
 * Also an IMessageHandler for UserDetailsChanged, so an instance can be subscribed on an
 * IMessageBus. Counting is controlled by start and stop calls, and the used amount is read as a
 * long.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging;
using System.Threading;
using System.Threading.Tasks;

namespace NorroNix.Domain.Services
{
    public interface IDataCapService : IMessageHandler<NorroNix.Domain.Messaging.Messages.UserDetailsChanged>
    {
        Task<long> GetUsedDataAsync();

        Task<bool> ShouldConnectionBeBlockedAsync(UserDetailsDto details, CancellationToken token);

        Task StartCountingAsync(int interval);

        Task StopCountingAsync();
    }
}
