using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// The server list and the connection details of a chosen or the best server.
    /// </summary>
    public interface IServerQueryService
    {
        Task<ConnectionInfo?> GetBestConnectionInfoAsync(int groupId, CancellationToken token);

        Task<ConnectionInfo?> GetConnectionInfoAsync(int groupId, int serverId, CancellationToken token);

        Task<IList<Server>> GetServersAsync();
    }
}
