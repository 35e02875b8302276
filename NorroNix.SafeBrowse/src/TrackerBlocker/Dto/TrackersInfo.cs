/*
 * Parsed response: blocked and detected tracker lists and the session id.
 */
using System.Collections.Generic;

namespace NorroNix.TrackerBlocker.Dto;

internal class TrackersInfo
{
    public IList<TrackerDto> Blocked { get; set; }
    public IList<TrackerDto> Detected { get; set; }
    public string SessionId { get; set; }
}
