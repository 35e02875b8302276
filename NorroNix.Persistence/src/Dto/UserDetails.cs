/*
 * Holds account details: group type, Guid and Id, an expiry kept as a string, and flags for
 * marketing consent and feature availability.
 */
using NorroNix.Domain.Enums;

namespace NorroNix.Persistence.Dto;

public class UserDetails
{
    public string ExpireDate { get; set; }
    public UserGroupType GroupType { get; set; }
    public string Guid { get; set; }
    public int Id { get; set; }
    public bool IsMarketingConsentGiven { get; set; }
    public bool IsAtlasShieldAvailable { get; set; }
    public bool IsDataBreachAvailable { get; set; }
}
