/*
 * Carries one server entry and its connection-server kind. It defines value equality over the
 * server's location and availability fields, so two instances that describe the same server
 * compare equal.
 */
using NorroNix.Domain.Enums;
using NorroNix.Enums;

namespace NorroNix.Persistence.Dto;

public class CustomServerDto
{
    public string Continent { get; set; }
    public string CountryName { get; set; }
    public string CountryIsoCode { get; set; }
    public int GroupId { get; set; }
    public int ServerId { get; set; }
    public int Id { get; set; }
    public int LocationId { get; set; }
    public string Name { get; set; }
    public string CityName { get; set; }
    public bool IsAvailable { get; set; }
    public GroupType Type { get; set; }

    public CustomConnectionServerType ConnectionServerType { get; set; }

    /// <summary>
    /// Equal only when obj is a CustomServerDto whose ServerId, GroupId, LocationId, Type,
    /// IsAvailable and four strings all match. Id, CountryName and ConnectionServerType are not
    /// compared. Strings use ordinal ==, so two null names match.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is not CustomServerDto that)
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
    /// Hashing ServerId alone stays consistent with Equals, because equal instances always share
    /// ServerId.
    /// </summary>
    public override int GetHashCode()
    {
        return ServerId.GetHashCode();
    }
}
