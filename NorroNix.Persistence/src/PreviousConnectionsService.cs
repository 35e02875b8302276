/*
 * Keeps a short history of servers the user connected to, stored as PreviousConnection rows that
 * copy a Server's fields plus a time from the injected clock. A row is identified by server id
 * together with group type. An update either refreshes the matching row's time and city or inserts
 * a new row, first evicting the oldest when exactly three are stored. Reads rebuild Server objects
 * from rows, newest first, and deleting removes the first row that matches the server.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;
using NorroNix.Persistence.Dto;

namespace NorroNix.Persistence;

internal class PreviousConnectionsService : IPreviousConnectionsService
{
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IRepository<PreviousConnection> _previousConnectionRepository;

    public PreviousConnectionsService(IRepository<PreviousConnection> previousConnectionRepository, IDateTimeProvider dateTimeProvider)
    {
        _previousConnectionRepository = previousConnectionRepository;
        _dateTimeProvider = dateTimeProvider;
    }

    public async Task DeletePreviousServerAsync(Server server)
    {
        var connections = await _previousConnectionRepository.GetAsync();

        // Matching needs both id and type, so the same id under another group type is a separate
        // entry and stays.
        var connection = connections?.FirstOrDefault(c => c.ServerId == server.Id &&
            c.GroupType == server.Type);

        if (connection is null)
        {
            return;
        }

        await _previousConnectionRepository.RemoveAsync(connection);
    }

    public async Task<Server?> GetLastConnectedServerAsync()
    {
        var connections = await _previousConnectionRepository.GetAsync();

        // A null or empty list means no history, so null is returned.
        if (connections is null || connections.Count == 0)
        {
            return null;
        }

        // The row with the latest time always exists because the maximum comes from this same
        // list; when two rows share that time, the one earlier in list order wins.
        var lastConnectionDateTime = connections.Max(s => s.ConnectedDateTime);
        var lastConnectedServer = connections.FirstOrDefault(p => p.ConnectedDateTime == lastConnectionDateTime)!;

        // IsAvailable is set to true for every rebuilt server; nothing from the stored row feeds
        // it.
        return new Server
        {
            CountryIsoCode = lastConnectedServer.CountryIsoCode,
            GroupId = lastConnectedServer.GroupId,
            LocationId = lastConnectedServer.LocationId,
            Name = lastConnectedServer.Name,
            Type = lastConnectedServer.GroupType,
            Id = lastConnectedServer.ServerId,
            Continent = lastConnectedServer.Continent,
            CountryName = lastConnectedServer.CountryName,
            CityName = lastConnectedServer.CityName,
            IsAvailable = true
        };
    }

    public async Task<IList<Server>> GetPreviousServersAsync()
    {
        var connections = await _previousConnectionRepository.GetAsync();

        if (connections is null)
        {
            // A null row list reads as an empty history here, while GetLastConnectedServerAsync
            // returns null for the same case.
            return new List<Server>();
        }

        // Descending order puts the most recent connection first; the mapping matches
        // GetLastConnectedServerAsync field for field.
        return connections
            .OrderByDescending(s => s.ConnectedDateTime)
            .Select(s => new Server
            {
                CountryIsoCode = s.CountryIsoCode,
                GroupId = s.GroupId,
                LocationId = s.LocationId,
                Name = s.Name,
                Type = s.GroupType,
                Id = s.ServerId,
                Continent = s.Continent,
                CountryName = s.CountryName,
                CityName = s.CityName,
                IsAvailable = true
            })
            .ToList();
    }

    public async Task UpdatePreviousServersAsync(Server lastConnectedServer)
    {
        var previousConnections = await _previousConnectionRepository.GetAsync();

        if (previousConnections is null)
        {
            // With a null row list nothing is recorded, neither an update nor an insert.
            return;
        }

        if (previousConnections.Any(p => p.ServerId == lastConnectedServer.Id &&
                                         p.GroupType == lastConnectedServer.Type))
        {
            // Update existing connection dateTime
            var existingConnection = previousConnections.FirstOrDefault(c => c.ServerId == lastConnectedServer.Id &&
                                                                             c.GroupType == lastConnectedServer.Type)!;
            // Refreshing the time moves this server to the front of GetPreviousServersAsync and
            // makes it the last connected server; the city name is refreshed from the incoming
            // server as well.
            existingConnection.ConnectedDateTime = _dateTimeProvider.Now();
            existingConnection.CityName = lastConnectedServer.CityName;
            await _previousConnectionRepository.UpdateAsync(existingConnection);
        }
        else
        {
            // Eviction runs only at exactly three rows, so the insert after it keeps the count at
            // three; for rows at 09:00, 10:00 and 11:00, the 09:00 row goes before the new one is
            // added. Min is recomputed for each row tested.
            if (previousConnections.Count == 3)
            {
                // Remove oldest
                var removeServer = previousConnections.FirstOrDefault(p =>
                    p.ConnectedDateTime == previousConnections.Min(b => b.ConnectedDateTime))!;
                await _previousConnectionRepository.RemoveAsync(removeServer);
            }

            // Add new connection
            var connection = new PreviousConnection
            {
                LocationId = lastConnectedServer.LocationId,
                CountryIsoCode = lastConnectedServer.CountryIsoCode,
                GroupType = lastConnectedServer.Type,
                GroupId = lastConnectedServer.GroupId,
                Name = lastConnectedServer.Name,
                ConnectedDateTime = _dateTimeProvider.Now(),
                ServerId = lastConnectedServer.Id,
                Continent = lastConnectedServer.Continent,
                CountryName = lastConnectedServer.CountryName,
                CityName = lastConnectedServer.CityName
            };

            // The insert follows the removal, so the stored count drops to two before it reaches
            // three again.
            await _previousConnectionRepository.CreateAsync(connection);
        }
    }
}
