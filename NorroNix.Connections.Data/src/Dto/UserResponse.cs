/*
 * Account data that UserDetailsApi deserializes from the user endpoint: uuid, email, consent,
 * creation time and services.
 */
namespace NorroNix.Connections.Data.Dto;

internal class UserResponse
{
    public DateTime Created { get; set; }
    public bool MarketingConsent { get; set; }
    public IList<Service> Services { get; set; }
    public string Uuid { get; set; }
    public string Email { get; set; }
}
