/*
 * Holds a geographic position as single-precision latitude and longitude values.
 */
namespace NorroNix.Connections.Data.Dto;

internal class Coordinates
{
    public float Latitude { get; set; }
    public float Longitude { get; set; }
}
