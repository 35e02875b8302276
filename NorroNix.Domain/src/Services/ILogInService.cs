using System.Threading.Tasks;
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Sends the sign-in e-mail.
    /// </summary>
    public interface ILogInService
    {
        Task<Result> SendVerificationEmailAsync(string email, bool isMarketingConsentGiven);
    }
}
