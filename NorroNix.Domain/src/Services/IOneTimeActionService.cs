using System.Threading.Tasks;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Flags for actions done once, by name.
    /// </summary>
    public interface IOneTimeActionService
    {
        Task<bool> GetIsActionCompletedAsync(string actionName);

        Task RemoveActionAsync(string actionName);

        Task SetActionCompletedAsync(string actionName);
    }
}
