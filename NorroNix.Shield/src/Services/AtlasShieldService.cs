/*
 * Fetches tracker statistics through IAtlasShieldApi, turns them into Trackers records, and stores
 * them so that a session's newest snapshot replaces its older one. The session id from the last
 * response that carried one is kept in a field and stamped onto each new record. Because the
 * service is a singleton, that id survives between calls. GetStoredTrackers reads all stored rows
 * back and merges them per domain, with blocked rows first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;
using NorroNix.Shield.Dto;
using NorroNix.Shield.Services.Contracts;

namespace NorroNix.Shield.Services;

internal class AtlasShieldService : IAtlasShieldService
{
    private readonly IAtlasShieldApi _atlasShieldApi;
    private readonly IRepository<Trackers> _trackersRepository;
    /// <summary>
    /// Last non-empty session key received. It is null until the first one arrives and keeps its
    /// old value when a response has none.
    /// </summary>
    private string? _sessionId;

    public AtlasShieldService(
        IAtlasShieldApi atlasShieldApi,
        IRepository<Trackers> trackersRepository)
    {
        _atlasShieldApi = atlasShieldApi;
        _trackersRepository = trackersRepository;
    }

    public async Task ClearDataAsync()
    {
        var storedTrackers = await _trackersRepository.GetAsync();
        // Deletes only when the repository returned a non-empty collection; null or empty means
        // there is nothing to remove.
        if (storedTrackers is { Count: > 0 })
        {
          await _trackersRepository.DeleteRangeAsync(storedTrackers);
        }
    }
    
    public async Task<IList<Trackers>?> GetTrackersAsync()
    {
        var trackersInfo = await _atlasShieldApi.GetTrackersAsync(CancellationToken.None);

        if (trackersInfo == null)
        {
            return null;
        }

        // An empty key keeps the previous id, so the new records replace that earlier session's
        // rows.
        if (!string.IsNullOrEmpty(trackersInfo.SessionId))
        {
            _sessionId = trackersInfo.SessionId;
        }

        // This must follow the session id update, because TrackersFromDto copies _sessionId into
        // each record.
        var trackers = GetTrackersDto(trackersInfo);

        if (trackers == null)
        {
            return null;
        }

        await UpdateSortedTrackers(trackers);
        
        return trackers;
    }

    public async Task<List<Trackers>?> GetStoredTrackers()
    {
        var storedTrackers = await _trackersRepository.GetAsync();
        if (storedTrackers == null)
        {
            return null;
        }

        // Merges rows per domain across sessions. For example, blocked rows for one domain with
        // counts 3 and 5 and last-seen values 100 and 250 become one row with count 8 and
        // last-seen 250; the session id comes from the group's first row.
        var contentList = storedTrackers
                          .Where(s => s.IsBlocked)
                          .GroupBy(x => x.DomainName)
                          .Select(group =>
                              new Trackers
                              {
                                  DomainName = group.First().DomainName,
                                  SessionId = group.First().SessionId,
                                  LastSeen = group.Max(x => x.LastSeen),
                                  Count = group.Sum(x => x.Count),
                                  IsBlocked = group.First().IsBlocked,
                              })
                          .ToList();

        // Detected rows are merged the same way and appended after the blocked ones, so a domain
        // can appear twice, once in each state.
        contentList.AddRange(
            storedTrackers
                .Where(s => !s.IsBlocked)
                .GroupBy(x => x.DomainName)
                .Select(group =>
                    new Trackers
                    {
                        DomainName = group.First().DomainName,
                        SessionId = group.First().SessionId,
                        LastSeen = group.Max(x => x.LastSeen),
                        Count = group.Sum(x => x.Count),
                        IsBlocked = group.First().IsBlocked,
                    })
                .ToList());
       
        return contentList;
    }

    private List<Trackers>? GetTrackersDto(TrackersInfo? trackerData)
    {
        if (trackerData == null)
        {
            return null;
        }

        var trackers = new List<Trackers>();

        // Blocked entries come first in the list, then the detected ones.
        trackers.AddRange(TrackersFromDto(trackerData.Blocked, isBlocked: true));
        trackers.AddRange(TrackersFromDto(trackerData.Detected, isBlocked: false));

        return trackers;
    }

    private List<Trackers> TrackersFromDto(IEnumerable<TrackerDto>? trackers, bool isBlocked)
    {
      // The parser always fills both lists, so this null-forgiving operator holds for responses
      // that reach this point.
      return trackers!
             .Select(tracker => new Trackers
             {
                 Count = tracker.Count,
                 LastSeen = tracker.LastSeen,
                 DomainName = tracker.DomainName,
                 IsBlocked = isBlocked,
                 SessionId = _sessionId,
             })
             .ToList();
    }

    private async Task UpdateSortedTrackers(List<Trackers> trackerInfo)
    {
        var storedTrackers = await _trackersRepository.GetAsync();
        // A null from the repository skips both the delete and the insert, so this snapshot is not
        // stored.
        if (storedTrackers == null)
        {
            return;
        }
        
        // Removes only the current session's earlier rows, so refetching within a session replaces
        // its snapshot. Rows from other sessions stay, and GetStoredTrackers sums them.
        var trackersToDelete = storedTrackers.Where(x => x.SessionId == _sessionId).ToList();
        if (trackersToDelete.Count > 0)
        {
          await _trackersRepository.DeleteRangeAsync(trackersToDelete);
        }

        await _trackersRepository.CreateRangeAsync(trackerInfo);
    }
}
