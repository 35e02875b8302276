/*
 * An asynchronous counter of connections with increment and read operations.
 */
using System.Threading.Tasks;

namespace NorroNix.Domain.Services
{
    public interface IConnectionCounterService
    {
        Task IncrementConnectionsCountAsync();

        Task<int> GetConnectionsCountAsync();
    }
}
