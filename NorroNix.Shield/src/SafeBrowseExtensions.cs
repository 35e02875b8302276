/*
 * Turns the tracker-statistics JSON text into a TrackersInfo. The "key" field becomes the session
 * id, and each property of the "detected" and "blocked" objects becomes one entry named after that
 * property.
 */
using System;
using System.Collections.Generic;
using NorroNix.Shield.Dto;
using Newtonsoft.Json.Linq;
namespace NorroNix.Shield;

internal static class SafeBrowseExtensions
{
  internal static TrackersInfo? ParseTrackerInfoFromResponse(this string trackerListResponse)
  {
    if (string.IsNullOrEmpty(trackerListResponse))
    {
      throw new ArgumentNullException("AtlasShieldApi response can't be empty");
    }

    var response = JObject.Parse(trackerListResponse);

    var trackers = new TrackersInfo
    {
      SessionId = (string)response["key"] !,
      Detected = GetParsedTrackers(response["detected"] as JObject),
      Blocked = GetParsedTrackers(response["blocked"] as JObject),
    };

    // Both lists are always set by GetParsedTrackers, so this is safe to read; an all-empty
    // response returns null, and callers treat it like a failed fetch.
    return trackers.Detected.Count == 0 && trackers.Blocked.Count == 0 ? null : trackers;
  }

  private static List<TrackerDto> GetParsedTrackers(JObject trackerData)
  {
    var parsedTrackerData = new List<TrackerDto>();
    foreach (var (domainName, tracker) in trackerData)
    {
      if (tracker == null)
      {
        throw new ArgumentNullException("Tracker can't be null");
      }

      parsedTrackerData.Add(new TrackerDto
      {
        Count = (int)tracker["count"] !,
        DomainName = domainName,
        LastSeen = (long)tracker["last_seen"] !,
      });
    }

    return parsedTrackerData;
  }
}
