/*
 * Exposes two constant strings through read-only static properties, visible only within this
 * assembly.
 */
namespace NorroNix.Authorization
{
    internal static class Credentials
    {
        public static string Private { get => "PRIVATE_KEY_PLACEHOLDER"; }
        public static string Public { get => "CERTIFICATE_PLACEHOLDER"; }
    }
}
