using System.Collections.Generic;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// The servers connected to most recently.
    /// </summary>
    public interface IPreviousConnectionsService
    {
        Task DeletePreviousServerAsync(Server server);

        /// <summary>
        /// Null when nothing has been connected to yet.
        /// </summary>
        Task<Server?> GetLastConnectedServerAsync();

        Task<IList<Server>> GetPreviousServersAsync();

        Task UpdatePreviousServersAsync(Server lastConnectedServer);
    }
}
