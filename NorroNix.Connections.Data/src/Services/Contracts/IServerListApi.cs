/*
 * Fetches the server list; it takes no cancellation token.
 */
using NorroNix.Connections.Data.Dto;

namespace NorroNix.Connections.Data.Services.Contracts;

internal interface IServerListApi
{
    Task<ServerListResponse?> GetServersAsync();
}
