/*
 * Turns the JSON body of the tracker statistics response into a TrackersInfo. The "key" field
 * becomes the session id, and the "detected" and "blocked" objects, each mapping a domain name to
 * its stats, become lists of TrackerDto.
 */
using NorroNix.TrackerBlocker.Dto;
using Newtonsoft.Json.Linq;

namespace NorroNix.SafeBrowse;

internal static class SafeBrowseExtensions
{
    internal static TrackersInfo ParseTrackerInfoFromResponse(this string trackerListResponse)
    {
        if (string.IsNullOrEmpty(trackerListResponse))
        {
            throw new ArgumentNullException("SafeBrowseApi response can't be empty");
        }

        var responseJson = JObject.Parse(trackerListResponse);
        var trackers = new TrackersInfo
        {
            SessionId = (string)responseJson["key"],
            Detected = GetParsedTrackers(responseJson["detected"] as JObject),
            Blocked = GetParsedTrackers(responseJson["blocked"] as JObject)
        };

        // Null when both lists are empty. SafeBrowseService treats this like a failed fetch, so
        // nothing is written to the database.
        return trackers.Detected.Count == 0 && trackers.Blocked.Count == 0 ? null : trackers;
    }

    private static List<TrackerDto> GetParsedTrackers(JObject trackerData)
    {
        var trackers = new List<TrackerDto>();

        // Each property name is the domain. Its value supplies "count" and "last_seen", and
        // missing or non-numeric values make the casts throw.
        foreach (var (key, value) in trackerData)
        {
            if (value == null)
            {
                throw new ArgumentNullException("Tracker can't be null");
            }

            trackers.Add(new TrackerDto
            {
                Count = (int)value["count"],
                DomainName = key,
                LastSeen = (long)value["last_seen"]
            });
        }

        return trackers;
    }
}
