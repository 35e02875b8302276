/*
 * Describes a location by id, name, city, country, ISO code and continent name, plus its
 * coordinates.
 */
namespace NorroNix.Connections.Data.Dto;

internal class Location
{
    public string CityName { get; set; }
    public string Continent { get; set; }
    public Coordinates Coordinates { get; set; }
    public string CountryName { get; set; }
    public int Id { get; set; }
    public string IsoCode { get; set; }
    public string Name { get; set; }
}
