/*
 * Describes one server with its group and location, and defines value equality over those fields.
 * It mirrors CustomServerDto but has no connection-server kind.
 */
using NorroNix.Domain.Enums;

namespace NorroNix.Persistence.Dto;

public class ServerDto
{
    public string Continent { get; set; }
    public string CountryName { get; set; }
    public string CountryIsoCode { get; set; }
    public int GroupId { get; set; }
    public int ServerId { get; set; }
    public int Id { get; set; }
    public int LocationId { get; set; }
    public string Name { get; set; }
    public bool IsAvailable { get; set; }
    public string CityName { get; set; }
    public GroupType Type { get; set; }

    /// <summary>
    /// Matches when obj is a ServerDto whose ServerId, GroupId, LocationId, Type, IsAvailable,
    /// Name, CountryIsoCode, Continent and CityName all agree. Id and CountryName are ignored.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is not ServerDto that)
        {
            return false;
        }

        return ServerId.Equals(that.ServerId)
               && GroupId.Equals(that.GroupId)
               && CountryIsoCode == that.CountryIsoCode
               && LocationId.Equals(that.LocationId)
               && Name == that.Name
               && Type.Equals(that.Type)
               && Continent == that.Continent
               && CityName == that.CityName
               && IsAvailable == that.IsAvailable;
    }

    /// <summary>
    /// ServerId alone keeps the hash consistent with Equals.
    /// </summary>
    public override int GetHashCode()
    {
        return ServerId.GetHashCode();
    }
}
