/*
 * Names a continent and lists the ids of its locations.
 */
namespace NorroNix.Connections.Data.Dto;

internal class Continent
{
    public IList<int> Locations { get; set; }
    public string Name { get; set; }
}
