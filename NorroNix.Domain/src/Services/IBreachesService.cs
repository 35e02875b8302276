/*
 * Breach monitoring contract: add or delete an email, resolve a breach by id, and list breaches
 * grouped per email as EmailBreaches.
 */
using System.Collections.Generic;
using NorroNix.Domain.Dto;
using System.Threading.Tasks;
using NorroNix.Domain.Dto.Breaches;

namespace NorroNix.Domain.Services
{
    public interface IBreachesService
    {
        Task<Result> DeleteEmailAsync(int emailId);

        Task<IList<EmailBreaches>> GetBreachesAsync();

        Task<Result> ResolveBreachAsync(int breachId);

        Task<Result> SetEmailAsync(string email);
    }
}
