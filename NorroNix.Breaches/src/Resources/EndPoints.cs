/*
 * Holds relative API paths for email and breach calls, as fixed constants and as builders that
 * append a numeric id.
 */
namespace NorroNix.Breaches.Resources
{
    internal static class EndPoints
    {
        public const string EmailEndPoint = "/v1/email";
        public const string BreachesEndPoint = "/v1/breaches";

        /// <summary>
        /// Passing 42 yields "/v1/email/42"; the id is not checked, so zero or negative values are
        /// inserted as they are.
        /// </summary>
        public static string CreateDeleteEmailEndpoint(int emailId) => $"/v1/email/{emailId}";
        public static string CreateResolveBreachEndpoint(int breachId) => $"/v1/breach/resolve/{breachId}";
    }
}
