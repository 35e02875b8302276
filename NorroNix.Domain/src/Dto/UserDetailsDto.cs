/*
 * Carries account details for one user: ids, email, group, expiry and feature availability flags.
 * ExpireDate stays a string, so no parsing is done in this type. GroupType defaults to
 * UserGroupType.Unknown when it is not set.
 */
using NorroNix.Domain.Enums;

namespace NorroNix.Domain.Dto
{
    public class UserDetailsDto
    {
        public int Id { get; set; }

        public string Guid { get; set; }

        public bool IsMarketingConsentGiven { get; set; }

        public string Email { get; set; }

        public int GroupId { get; set; }

        public UserGroupType GroupType { get; set; }

        public string ExpireDate { get; set; }

        public bool IsAtlasShieldAvailable { get; set; }
        
        public bool IsDataBreachAvailable { get; set; }
    }
}
