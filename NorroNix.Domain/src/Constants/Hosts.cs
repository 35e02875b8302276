/*
 * Holds one bare host name, with no scheme or path, as AtlasHost.
 */
namespace NorroNix.Domain.Constants
{
    public static class Hosts
    {
        public const string AtlasHost = "norronix.example";
    }
}
