/*
 * Pulls tracker statistics from ISafeBrowseApi, stores them through IRepository<Trackers>, and
 * returns the stored rows merged per domain. GetTrackersAsync first remembers the response's
 * session id. It then turns blocked and detected entries into Trackers rows stamped with that id,
 * replaces any stored rows of the same session, and reads the whole table back. The session id
 * lives in an instance field, so its singleton registration lets it carry over between calls.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;
using NorroNix.TrackerBlocker.Dto;
using NorroNix.TrackerBlocker.Services.Contracts;

namespace NorroNix.SafeBrowse.Services;

internal class SafeBrowseService : ISafeBrowseService
{
    private readonly ISafeBrowseApi _safeBrowseApi;
    private readonly IRepository<Trackers> _trackersRepository;
    /// <summary>
    /// Holds the latest non-empty session id. It keeps the previous value when a response has none
    /// and is null before the first one.
    /// </summary>
    private string _sessionId;

    public SafeBrowseService(ISafeBrowseApi safeBrowseApi, IRepository<Trackers> trackersRepository)
    {
        _safeBrowseApi = safeBrowseApi;
        _trackersRepository = trackersRepository;
    }


    public async Task ClearSafeBrowseDataAsync()
    {
        var dbTrackers = await _trackersRepository.GetAsync(CancellationToken.None);
        // The pattern skips both a null and an empty result.
        if (dbTrackers is { Count: > 0 })
        {
            await _trackersRepository.DeleteRangeAsync(dbTrackers);
        }
    }

    public async Task<IList<Trackers>> GetTrackersAsync()
    {
        var trackerData = await _safeBrowseApi.GetTrackersAsync(CancellationToken.None);
        if (trackerData == null)
        {
            return null;
        }

        if (!string.IsNullOrEmpty(trackerData.SessionId))
        {
            _sessionId = trackerData.SessionId;
        }

        // Must run after _sessionId is updated, because TrackersFromDto stamps every row with it.
        var trackerInfo = GetTrackersDto(trackerData);
        return trackerInfo == null ? null : await GetGroupedTrackers(trackerInfo);
    }

    /// <summary>
    /// Returns blocked groups first, then detected ones, so a domain that was both appears once in
    /// each part. Example: stored blocked rows for a.com with count 2, LastSeen 10 and count 3,
    /// LastSeen 15 give one row with count 5 and LastSeen 15, taking the first row's session id.
    /// </summary>
    private async Task<List<Trackers>> GetGroupedTrackers(List<Trackers> trackersInfo)
    {
        await UpdateSortedTrackers(trackersInfo);

        var dbTrackers = await _trackersRepository.GetAsync(CancellationToken.None);
        if (dbTrackers == null)
        {
            return null;
        }

        var response = dbTrackers
            .Where(s => s.IsBlocked)
            .GroupBy(x => x.DomainName).Select(group => new Trackers
            {
                DomainName = group.First().DomainName,
                SessionId = group.First().SessionId,
                LastSeen = group.Max(x => x.LastSeen),
                Count = group.Sum(x => x.Count),
                IsBlocked = group.First().IsBlocked
            })
            .ToList();

        response.AddRange(dbTrackers
            .Where(s => !s.IsBlocked)
            .GroupBy(x => x.DomainName).Select(group => new Trackers
            {
                DomainName = group.First().DomainName,
                SessionId = group.First().SessionId,
                LastSeen = group.Max(x => x.LastSeen),
                Count = group.Sum(x => x.Count),
                IsBlocked = group.First().IsBlocked
            })
            .ToList());

        return response;
    }

    private List<Trackers> GetTrackersDto(TrackersInfo trackerData)
    {
        if (trackerData == null)
        {
            return null;
        }

        var trackers = new List<Trackers>();
        // Blocked entries come before detected ones in the inserted list.
        trackers.AddRange(TrackersFromDto(trackerData.Blocked, true));
        trackers.AddRange(TrackersFromDto(trackerData.Detected, false));

        return trackers;
    }

    private List<Trackers> TrackersFromDto(IEnumerable<TrackerDto> trackers, bool isBlocked)
    {
        return trackers.Select(tracker => new Trackers
        {
            Count = tracker.Count,
            LastSeen = tracker.LastSeen,
            DomainName = tracker.DomainName,
            IsBlocked = isBlocked,
            SessionId = _sessionId
        }).ToList();
    }

    private async Task UpdateSortedTrackers(List<Trackers> trackerInfo)
    {
        var trackers = await _trackersRepository.GetAsync(CancellationToken.None);
        // A null table read means nothing is deleted or inserted.
        if (trackers == null)
        {
            return;
        }

        // Removing the current session's rows before inserting stops repeated fetches within one
        // session from counting hits twice. Rows from earlier sessions stay and are summed with
        // the new ones.
        var removableTrackers = trackers.Where(x => x.SessionId == _sessionId).ToList();

        if (removableTrackers.Count > 0)
        {
            await _trackersRepository.DeleteRangeAsync(removableTrackers);
        }

        await _trackersRepository.CreateRangeAsync(trackerInfo);
    }
}
