/*
 * Generic Entity Framework Core repository that adds, reads, updates and removes entities of one
 * type through a NorroNixDbContext. Every operation waits on a semaphore owned by the instance, so
 * calls made through the same repository object run one at a time against the context. Each write
 * is saved at once with SaveChangesAsync. Exceptions are logged and not rethrown, so a caller gets
 * a completed task whether or not the write was stored.
 */
using NorroNix.Domain.Persistence;
using NorroNix.Persistence.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace NorroNix.Persistence;

internal class Repository<T> : IRepository<T>
    where T : class
{
    private readonly NorroNixDbContext _context;
    private readonly ILogger<Repository<T>> _logger;
    /// <summary>
    /// Built with one slot in the constructor, and it is private to this instance, so it orders
    /// calls on this repository only, not calls made through other repositories.
    /// </summary>
    private readonly SemaphoreSlim _semaphore;

    public Repository(ILogger<Repository<T>> logger, NorroNixDbContext context)
    {
        _logger = logger;
        _context = context;
        _semaphore = new SemaphoreSlim(1, 1);
    }

    public async Task CreateAsync(T entity)
    {
        try
        {
            await _semaphore.WaitAsync();

            // AddAsync only marks the entity as added; SaveChangesAsync writes the row while the
            // slot is still held.
            await _context.Set<T>().AddAsync(entity);
            await _context.SaveChangesAsync();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to create entity.");
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public async Task<IList<T>> GetAsync(CancellationToken token)
    {
        // Set only once the wait succeeds, because WaitAsync throws when the token is cancelled
        // and the slot must then not be released.
        var acquired = false;
        try
        {
            await _semaphore.WaitAsync(token);
            acquired = true;

            // A cancellation seen after the slot is taken returns null, while any exception,
            // including cancellation during the wait or the query, returns an empty list.
            return token.IsCancellationRequested
                ? null
                : await _context.Set<T>().ToListAsync(token);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to retrieve entity.");
            return new List<T>();
        }
        finally
        {
            if (acquired)
            {
                _semaphore.Release();
            }
        }
    }

    public async Task RemoveAsync(T entity)
    {
        try
        {
            await _semaphore.WaitAsync();

            _context.Set<T>().Remove(entity);
            await _context.SaveChangesAsync();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to delete entity.");
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public async Task UpdateAsync(T entity)
    {
        try
        {
            await _semaphore.WaitAsync();

            // Update attaches the entity as modified, so SaveChangesAsync writes it even if the
            // context was not tracking it.
            _context.Set<T>().Update(entity);
            await _context.SaveChangesAsync();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to update entity.");
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public async Task CreateRangeAsync(IList<T> entity)
    {
        try
        {
            await _semaphore.WaitAsync();

            await _context.Set<T>().AddRangeAsync(entity);
            await _context.SaveChangesAsync();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to create entity list.");
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public async Task DeleteRangeAsync(IList<T> entity)
    {
        try
        {
            await _semaphore.WaitAsync();

            // RemoveRange marks every entity in the list as deleted, and a single SaveChangesAsync
            // call removes them together.
            _context.Set<T>().RemoveRange(entity);
            await _context.SaveChangesAsync();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to delete entity list.");
        }
        finally
        {
            _semaphore.Release();
        }
    }
}
