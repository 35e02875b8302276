// Stand-in for the Microsoft.AppCenter SDK core (not served): keeps what it is given in memory
// where a test can read it, and sends nothing.
namespace Microsoft.AppCenter;

public static class AppCenter
{
    public static string? AppSecret { get; private set; }

    public static string? CountryCode { get; private set; }

    public static string? UserId { get; private set; }

    /// <summary>The service types passed to Start; a service records only once started.</summary>
    public static Type[] StartedServices { get; private set; } = [];

    public static void SetCountryCode(string countryCode) => CountryCode = countryCode;

    public static void SetUserId(string userId) => UserId = userId;

    public static void Start(string appSecret, params Type[] services)
    {
        AppSecret = appSecret;
        StartedServices = StartedServices.Union(services).ToArray();
    }
}
