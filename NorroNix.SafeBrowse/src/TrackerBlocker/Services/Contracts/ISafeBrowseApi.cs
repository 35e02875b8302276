/*
 * Fetches parsed tracker statistics; the shown implementation returns null on any failure.
 */
using System.Threading.Tasks;
using NorroNix.TrackerBlocker.Dto;

namespace NorroNix.TrackerBlocker.Services.Contracts;

internal interface ISafeBrowseApi
{
    public Task<TrackersInfo> GetTrackersAsync(System.Threading.CancellationToken token);
}
