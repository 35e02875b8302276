/*
 * Bundles the server list's groups, locations, servers and continents, which refer to each other
 * by integer ids.
 */
namespace NorroNix.Connections.Data.Dto;

internal class ServerListResponse
{
    public IList<GroupInfo> Groups { get; set; }
    public IList<Location> Locations { get; set; }
    public IList<ServerDto> Servers { get; set; }
    public IList<Continent> Continents { get; set; }
}
