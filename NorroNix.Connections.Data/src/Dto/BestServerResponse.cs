/*
 * Carries one returned server's id, IP address, version, location and group entries.
 */
namespace NorroNix.Connections.Data.Dto;

internal class BestServerResponse
{
    public IList<GroupInfo> Groups { get; set; }
    public int Id { get; set; }
    public string Ip { get; set; }
    public Location Location { get; set; }
    public string Version { get; set; }
}
