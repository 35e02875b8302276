/*
 * Generic async storage contract for reference-type entities, covering single and bulk create,
 * bulk delete, single remove, update and a list read. Only GetAsync takes a cancellation token,
 * which defaults to none.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace NorroNix.Domain.Persistence
{
    /// <summary>
    /// Generic database repository interface.
    /// </summary>
    /// <typeparam name="T">Entity type.</typeparam>
    public interface IRepository<T> where T : class
    {
        Task CreateAsync(T entity);

        Task CreateRangeAsync(IList<T> entity);

        Task DeleteRangeAsync(IList<T> entity);

        Task<IList<T>> GetAsync(CancellationToken token = default);

        Task RemoveAsync(T entity);

        Task UpdateAsync(T entity);
    }
}
