/*
 * Groups the blocked and detected tracker entries from one response with that response's session
 * key.
 */
using System.Collections.Generic;

namespace NorroNix.Shield.Dto;

internal class TrackersInfo
{
    public IList<TrackerDto>? Blocked { get; set; }
    
    public IList<TrackerDto>? Detected { get; set; }
    
    public string? SessionId { get; set; }
}
