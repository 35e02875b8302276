/*
 * Keeps a running count of connections in custom data under ConnectionsCount, which callers can
 * read back or increment by one.
 */
using NorroNix.Domain.Enums;
using NorroNix.Domain.Persistence;

namespace NorroNix.Domain.Services.Implementations;

internal class ConnectionCounterService : IConnectionCounterService
{
    private readonly ICustomDataService _customDataService;

    public ConnectionCounterService(ICustomDataService customDataService)
    {
        _customDataService = customDataService;
    }

    public Task<int> GetConnectionsCountAsync()
    {
        return _customDataService.GetAsync<int>(CustomDataName.ConnectionsCount);
    }

    public async Task IncrementConnectionsCountAsync()
    {
        // Increments by reading the stored count and then saving it plus one; for example, a
        // stored 4 becomes 5.
        await _customDataService.SaveAsync(CustomDataName.ConnectionsCount, await GetConnectionsCountAsync() + 1);
    }
}
