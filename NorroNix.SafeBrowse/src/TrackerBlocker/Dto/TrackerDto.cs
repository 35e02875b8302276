/*
 * One parsed tracker entry: domain name, hit count and last-seen value.
 */
namespace NorroNix.TrackerBlocker.Dto;

internal class TrackerDto
{
    public int Count { get; set; }
    public string DomainName { get; set; }
    public long LastSeen { get; set; }
}
