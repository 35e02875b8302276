/*
 * Decides whether a free user may connect by comparing the local clock with the BlockedUntil
 * moment read from custom data; users of any other group, and null details, are never blocked.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Persistence;

namespace NorroNix.Domain.Services.Implementations;

/// <summary>
/// A free user stays blocked until the stored BlockedUntil moment has passed.
/// </summary>
internal class ConnectionBlockerService : IConnectionBlockerService
{
    private readonly ICustomDataService _customDataService;
    private readonly IDateTimeProvider _dateTimeProvider;

    public ConnectionBlockerService(ICustomDataService customDataService, IDateTimeProvider dateTimeProvider)
    {
        _customDataService = customDataService;
        _dateTimeProvider = dateTimeProvider;
    }

    public Task<DateTime> GetBlockedUntilAsync()
    {
        return _customDataService.GetAsync<DateTime>(CustomDataName.BlockedUntil);
    }

    public async Task<bool> ShouldConnectionBeBlockedAsync(UserDetailsDto userDetails)
    {
        // The null-conditional makes null details compare unequal to Free, and the && skips
        // reading BlockedUntil in that case; a BlockedUntil already in the past gives false.
        return userDetails?.GroupType == UserGroupType.Free && _dateTimeProvider.Now() < await GetBlockedUntilAsync();
    }
}
