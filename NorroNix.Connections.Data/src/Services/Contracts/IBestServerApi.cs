/*
 * Asks the API for a best server by server id, by group plus standard group id, or by group and
 * location.
 */
using NorroNix.Connections.Data.Dto;

namespace NorroNix.Connections.Data.Services.Contracts;

internal interface IBestServerApi
{
    Task<BestServerResponse?> GetBestServerAsync(int serverId, CancellationToken token);
    Task<BestServerResponse?> GetBestServerByGroupAsync(int groupId, int standardGroupId, CancellationToken token);
    Task<BestServerResponse?> GetBestServerByLocationAsync(int groupId, int locationId, CancellationToken token);
}
