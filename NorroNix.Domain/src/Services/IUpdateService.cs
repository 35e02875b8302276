using System.Threading.Tasks;
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Finds the newest release and installs it.
    /// </summary>
    public interface IUpdateService
    {
        Task<AvailableVersion> GetAvailableVersionAsync();

        Task UpdateAsync(AvailableVersion installUpdateVersion);
    }
}
