/*
 * Maps between the domain Server type and two persisted server tables. It reads stored rows into
 * Server objects, keeps one custom server row per connection server type, and replaces the whole
 * stored server list when a new one differs from it. Every read passes CancellationToken.None.
 * With the Repository class as the store, a failed read shows up here as an empty list and a
 * failed write is only logged. When a message bus is given, a replaced server list is followed by
 * a ServersUpdated message.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Extensions;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;
using NorroNix.Persistence.Dto;

namespace NorroNix.Persistence;

public class ServerListService : IServerListService
{
    private readonly IRepository<CustomServerDto> _customServerRepository;
    private readonly IMessageBus? _messageBus;
    private readonly IRepository<ServerDto> _serversRepository;

    public ServerListService(IRepository<ServerDto> serversRepository, IMessageBus? messageBus,
        IRepository<CustomServerDto> customServerRepository)
    {
        _serversRepository = serversRepository;
        _messageBus = messageBus;
        _customServerRepository = customServerRepository;
    }

    public async Task<IList<Server>> GetCustomServersAsync()
    {
        // The token can never be cancelled, so the repository's null result for cancellation does
        // not occur here; an empty table gives an empty list.
        var customServers = await _customServerRepository.GetAsync(CancellationToken.None);

        // Id is taken from the stored ServerId, not from the row's own key, and
        // ConnectionServerType is copied as well.
        return customServers.Select(server => new Server
        {
            Id = server.ServerId,
            CityName = server.CityName,
            Continent = server.Continent,
            CountryIsoCode = server.CountryIsoCode,
            CountryName = server.CountryName,
            GroupId = server.GroupId,
            LocationId = server.LocationId,
            Name = server.Name,
            Type = server.Type,
            ConnectionServerType = server.ConnectionServerType,
            IsAvailable = server.IsAvailable
        }).ToList();
    }

    public async Task<IList<Server>> GetServersAsync()
    {
        var servers = await _serversRepository.GetAsync(CancellationToken.None);

        // Same mapping as for custom servers, except that ConnectionServerType is not set.
        return servers.Select(server => new Server
        {
            Id = server.ServerId,
            CityName = server.CityName,
            Continent = server.Continent,
            CountryIsoCode = server.CountryIsoCode,
            CountryName = server.CountryName,
            GroupId = server.GroupId,
            LocationId = server.LocationId,
            Name = server.Name,
            Type = server.Type,
            IsAvailable = server.IsAvailable
        }).ToList();
    }

    public async Task UpdateCustomServerAsync(Server server)
    {
        // A custom server is identified by its ConnectionServerType alone, so the first stored row
        // of the same type is replaced whatever its server Id.
        var existingServerRow = (await _customServerRepository.GetAsync(CancellationToken.None)).FirstOrDefault(s =>
            s.ConnectionServerType == server.ConnectionServerType);

        var serverToStore = new CustomServerDto
        {
            ServerId = server.Id,
            CityName = server.CityName,
            Continent = server.Continent,
            CountryIsoCode = server.CountryIsoCode,
            CountryName = server.CountryName,
            GroupId = server.GroupId,
            LocationId = server.LocationId,
            Type = server.Type,
            Name = server.Name,
            ConnectionServerType = server.ConnectionServerType,
            IsAvailable = server.IsAvailable
        };

        // Example: with a stored row of type X, saving a server of type X removes that row and
        // inserts the new one; a server of type Y with no stored row is only inserted. The removal
        // and the insert are two separate saves.
        if (existingServerRow == null)
        {
            await _customServerRepository.CreateAsync(serverToStore);
        }
        else
        {
            await _customServerRepository.RemoveAsync(existingServerRow);
            await _customServerRepository.CreateAsync(serverToStore);
        }
    }

    public async Task UpdateServersAsync(IList<Server> servers)
    {
        // Null or empty input returns without touching storage, so an empty server list never
        // clears the stored rows.
        if (servers?.Any() != true)
        {
            return;
        }

        var storedEntries = await _serversRepository.GetAsync(CancellationToken.None);

        // Map from Domain to Persistence, required for comparison to work as data contexts differ. It will differ by primary key, which is expected.
        var serverDtoList = servers.Select(server => new ServerDto
            {
                ServerId = server.Id,
                CityName = server.CityName,
                Continent = server.Continent,
                CountryIsoCode = server.CountryIsoCode,
                CountryName = server.CountryName,
                GroupId = server.GroupId,
                LocationId = server.LocationId,
                Name = server.Name,
                Type = server.Type,
                IsAvailable = server.IsAvailable
            })
            .ToList();

        // First fill: when nothing is stored, the new list is inserted and no message is
        // published.
        if (storedEntries.Count == 0)
        {
            await _serversRepository.CreateRangeAsync(serverDtoList);
        }
        else if (storedEntries.Differs(serverDtoList))
        {
            // When Differs reports a change, all stored rows are deleted and the whole new list is
            // inserted rather than patched row by row; when it reports none, nothing is written or
            // published.
            await _serversRepository.DeleteRangeAsync(storedEntries);
            await _serversRepository.CreateRangeAsync(serverDtoList);
            
            // Subscribers get the domain list as passed in, and only after the stored rows were
            // replaced; without a bus nothing is published.
            if (_messageBus != null)
            {
                await _messageBus.PublishAsync(new ServersUpdated(servers));
            }
        }
    }
}
