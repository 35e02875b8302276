/*
 * Holds a service's username, password, type and server group ids.
 */
namespace NorroNix.Connections.Data.Dto;

internal class Metadata
{
    public string Password { get; set; }
    public string Type { get; set; }
    public string Username { get; set; }
    public IList<int> VpnServerGroups { get; set; }
}
