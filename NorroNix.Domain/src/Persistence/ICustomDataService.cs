/*
 * Key-value persistence keyed by CustomDataName. The caller chooses T when reading, while
 * SaveAsync accepts any object.
 */
using NorroNix.Domain.Enums;
using System.Threading.Tasks;

namespace NorroNix.Domain.Persistence
{
    public interface ICustomDataService
    {
        Task<T> GetAsync<T>(CustomDataName dataName);

        Task SaveAsync(CustomDataName name, object value);

        Task DeleteAsync(CustomDataName dataName);
    }
}
