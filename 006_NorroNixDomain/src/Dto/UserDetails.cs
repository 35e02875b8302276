using NorroNix.Domain.Enums;
using System;

namespace NorroNix.Domain.Dto
{
    public class UserDetails
    {
        public int Id { get; set; }

        public string Guid { get; set; }

        public bool IsMarketingConsentGiven { get; set; }

        public string Email { get; set; }

        public int GroupId { get; set; }

        public GroupType GroupType { get; set; }

        /// <summary>
        /// Kept as text rather than DateTime, so any parsing happens wherever it is read.
        /// </summary>
        public string ExpireDate { get; set; }
    }
}
