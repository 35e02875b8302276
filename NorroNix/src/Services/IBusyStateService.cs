/*
 * Async pair that sets and then resets a busy state.
 */
using System.Threading.Tasks;

namespace NorroNix.Services
{
    public interface IBusyStateService
    {
        Task SetBusyStateAsync();
        Task ResetBusyStateAsync();
    }
}
