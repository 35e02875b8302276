using System.Threading.Tasks;
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Sends the user's feedback to the backend.
    /// </summary>
    public interface IUserFeedbackService
    {
        Task<bool> SendFeedbackAsync(UserFeedbackRequest request);
    }
}
