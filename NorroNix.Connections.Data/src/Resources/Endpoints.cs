/*
 * Relative paths for the best-server (v4) and server-list (v3) requests.
 */
namespace NorroNix.Connections.Data.Resources;

internal static class Endpoints
{
    public const string BestServerApiEndpoint = "/v4/server";
    public const string ServersListEndpoint = "/v3/servers";
}
