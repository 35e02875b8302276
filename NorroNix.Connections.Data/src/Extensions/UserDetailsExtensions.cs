/*
 * Maps user details between UserDetails and UserDetailsDto in both directions. Each method builds
 * a new object by copying the same seven properties: expiry date, group type, guid, marketing
 * consent, id and the two availability flags. A property added to either type must also be copied
 * in both methods, or it is lost on a round trip. Calling either method on null throws
 * NullReferenceException, because the properties are read directly.
 */
using NorroNix.Domain.Dto;
using NorroNix.Persistence.Dto;

namespace NorroNix.Connections.Data.Extensions;

public static class UserDetailsExtensions
{
    public static UserDetailsDto ToUserDetailsDto(this UserDetails userDetails)
    {
        return new UserDetailsDto
        {
            ExpireDate = userDetails.ExpireDate,
            GroupType = userDetails.GroupType,
            Guid = userDetails.Guid,
            IsMarketingConsentGiven = userDetails.IsMarketingConsentGiven,
            Id = userDetails.Id,
            IsAtlasShieldAvailable = userDetails.IsAtlasShieldAvailable,
            IsDataBreachAvailable = userDetails.IsDataBreachAvailable
        };
    }

    public static UserDetails ToUserDetails(this UserDetailsDto userDetailsDto)
    {
        return new UserDetails
        {
            ExpireDate = userDetailsDto.ExpireDate,
            GroupType = userDetailsDto.GroupType,
            Guid = userDetailsDto.Guid,
            IsMarketingConsentGiven = userDetailsDto.IsMarketingConsentGiven,
            Id = userDetailsDto.Id,
            IsAtlasShieldAvailable = userDetailsDto.IsAtlasShieldAvailable,
            IsDataBreachAvailable = userDetailsDto.IsDataBreachAvailable
        };
    }
}
