using System.Collections.Generic;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// The stored server list and the quick- and auto-connect servers.
    /// </summary>
    public interface IServerListService
    {
        Task<IList<Server>> GetCustomServersAsync();

        Task<IList<Server>> GetServersAsync();

        Task UpdateCustomServerAsync(Server server);

        Task UpdateServersAsync(IList<Server> servers);
    }
}
