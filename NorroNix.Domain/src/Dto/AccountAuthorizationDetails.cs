namespace NorroNix.Domain.Dto
{
    /// <summary>
    /// The stored session: one row keyed by a local id, with the encrypted JWT.
    /// </summary>
    public class AccountAuthorizationDetails
    {
        public string Guid { get; set; }

        public string Jwt { get; set; }
    }
}
