/*
 * Builds connection details and the server catalogue from the remote server APIs. The server list
 * comes from the local store when it has entries and is then refreshed from the API in the
 * background; when the store is empty it is fetched and stored before returning. Connection
 * lookups ask for a best server, then pair it with the active service's credentials. A
 * standard-group id, learned while filtering the list, is sent with group-based best-server
 * lookups.
 */
using NorroNix.Connections.Data.Converters;
using NorroNix.Connections.Data.Dto;
using NorroNix.Connections.Data.Services.Contracts;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Services;

namespace NorroNix.Connections.Data;

internal class ServerQueryService(
    IServerListApi serverListApi,
    IBestServerApi bestServerApi,
    IUserDetailsQueryService userDetailsQueryService,
    IServerListService serverListService)
    : IServerQueryService
{
    /// <summary>
    /// Static, so it is shared by every instance despite the transient registration. It stays 0
    /// until a list containing a Standard-type server passes through ExcludeStandardGroup, so a
    /// group lookup made before any list load sends 0 as the second group.
    /// </summary>
    private static int _standardGroupId;

    /// <summary>
    /// Get the best server along with credentials for active user service.
    /// </summary>
    /// <returns>
    /// null if no server is found for given <paramref name="groupId"></paramref>
    /// or no user credentials are available.
    ///</returns>
    public async Task<ConnectionInfo?> GetBestConnectionInfoAsync(int groupId, CancellationToken token)
    {
        if (token.IsCancellationRequested)
        {
            return null;
        }

        var server = await bestServerApi.GetBestServerByGroupAsync(groupId, _standardGroupId, token);

        return await BuildConnectionInfoAsync(server, token);
    }

    /// <summary>
    /// Asks the best-server endpoint for this serverId, then builds the same ConnectionInfo as the
    /// group lookup.
    /// </summary>
    public async Task<ConnectionInfo?> GetConnectionInfoAsync(int groupId, int serverId, CancellationToken token)
    {
        if (token.IsCancellationRequested)
        {
            return null;
        }

        var server = await bestServerApi.GetBestServerAsync(serverId, token);

        return await BuildConnectionInfoAsync(server, token);
    }

    /// <summary>
    /// Serves the stored list first for speed. Only an empty store makes the caller wait for the
    /// API.
    /// </summary>
    public async Task<IList<Domain.Dto.Server>> GetServersAsync()
    {
        var servers = await serverListService.GetServersAsync();
        if (servers.Count == 0)
        {
            return await CreateServersFromResponseAsync();
        }

        // Not awaited, and its result is discarded. The refresh writes the new list to the store,
        // and the caller still gets the older stored list from this call.
        Task.Run(CreateServersFromResponseAsync);

        return ExcludeStandardGroup(servers);
    }

    /// <summary>
    /// Returns null on cancellation, on a missing server, or when no credentials can be obtained.
    /// The location's name is used as the server name.
    /// </summary>
    private async Task<ConnectionInfo?> BuildConnectionInfoAsync(BestServerResponse? server,
        CancellationToken token)
    {
        if (token.IsCancellationRequested)
        {
            return null;
        }

        if (server is null)
        {
            return null;
        }

        var credentials = await userDetailsQueryService.GetUserCredentialsAsync(token);
        if (credentials is null)
        {
            return null;
        }

        return new ConnectionInfo
        {
            ServerId = server.Id,
            LocationId = server.Location.Id,
            ServerIp = server.Ip,
            ServerName = server.Location.Name,
            Credentials = credentials
        };
    }

    /// <summary>
    /// Expands the API reply into one entry per server-and-group pair. For example, a server listed
    /// in groups named "B" and "A" yields two entries with the same Id but different GroupId and
    /// Type, the "B" entry first because groups are ordered by name descending.
    /// </summary>
    private async Task<IList<Domain.Dto.Server>> CreateServersFromResponseAsync()
    {
        var response = await serverListApi.GetServersAsync();
        // A null reply returns an empty list without touching the store.
        if (response is null)
        {
            return new List<Domain.Dto.Server>();
        }

        var servers = new List<Domain.Dto.Server>(response.Servers.Count);
        foreach (var serverDto in response.Servers)
        {
            var location = response.Locations?.FirstOrDefault(l => l.Id == serverDto.LocationId);
            // Groups is checked once per server, so a reply without a group list makes the whole
            // method return empty and skips the store update.
            var groups = response.Groups?.Where(t => t.Servers.Any(i => i == serverDto.Id)).OrderByDescending(s => s.Name);
            if (groups is null)
            {
                return new List<Domain.Dto.Server>();
            }

            foreach (var groupInfo in groups)
            {
                // Entries whose location is unmatched or lacks a name, id, continent, city or
                // country, or whose group lacks a name or code, are skipped.
                if (location?.Name is not null &&
                    location.Id != default &&
                    location.Continent is not null &&
                    location.CityName is not null &&
                    location.CountryName is not null &&
                    groupInfo.Name is not null &&
                    groupInfo.Code is not null)
                {
                    var server = new Domain.Dto.Server
                    {
                        Id = serverDto.Id,
                        LocationId = serverDto.LocationId,
                        IsAvailable = serverDto.Active,
                        CountryIsoCode = location.IsoCode,
                        GroupId = groupInfo.Id,
                        Name = location.Name,
                        Continent = location.Continent,
                        CityName = location.CityName,
                        CountryName = location.CountryName,
                        Type = groupInfo.Code.GroupTypeFromCode()
                    };

                    servers.Add(server);
                }
            }
        }

        // The store receives the full list, Standard entries included; only the returned copy is
        // filtered.
        await serverListService.UpdateServersAsync(servers);

        return ExcludeStandardGroup(servers);
    }

    /// <summary>
    /// Updates the static standard-group id before filtering, so it also refreshes when stored
    /// servers are returned.
    /// </summary>
    private IList<Domain.Dto.Server> ExcludeStandardGroup(IList<Domain.Dto.Server> servers)
    {
        SetStandardGroupId(servers);

        return servers.Where(s => s.Type is not Domain.Enums.GroupType.Standard).ToList();
    }

    private void SetStandardGroupId(IEnumerable<Domain.Dto.Server> servers)
    {
        // With several Standard servers the first one's GroupId wins; with none, the previous
        // value is kept.
        var standardServer = servers.FirstOrDefault(s => s.Type is Domain.Enums.GroupType.Standard);
        if (standardServer is null)
        {
            return;
        }

        _standardGroupId = standardServer.GroupId;
    }
}
