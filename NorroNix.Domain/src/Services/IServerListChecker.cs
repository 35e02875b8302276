using System.Collections.Generic;
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Refreshes the server list every interval, in milliseconds.
    /// </summary>
    public interface IServerListChecker
    {
        void StartChecking(IList<Server> servers, int interval);
    }
}
