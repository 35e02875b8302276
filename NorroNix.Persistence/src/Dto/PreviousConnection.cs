/*
 * Records one past connection: the server, its location and group details, and when it happened in
 * ConnectedDateTime. It has no equality override, so comparison is by reference.
 */
using System;
using NorroNix.Domain.Enums;

namespace NorroNix.Persistence.Dto;

public class PreviousConnection
{
    public string Name { get; set; }
    public int LocationId { get; set; }
    public int ServerId { get; set; }
    public string CityName { get; set; }
    public string Continent { get; set; }
    public string CountryName { get; set; }
    public GroupType GroupType { get; set; }
    public string CountryIsoCode { get; set; }
    public int GroupId { get; set; }
    public DateTime ConnectedDateTime { get; set; }
}
