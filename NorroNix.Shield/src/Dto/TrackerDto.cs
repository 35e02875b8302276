/*
 * Holds one parsed tracker entry: hit count, domain name and the raw last-seen number.
 */
namespace NorroNix.Shield.Dto;

internal class TrackerDto
{
    public int Count { get; set; }

    public string? DomainName { get; set; }

    public long LastSeen { get; set; }
}
