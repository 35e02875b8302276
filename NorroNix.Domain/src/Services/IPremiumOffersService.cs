using System.Collections.Generic;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// The premium plans on offer.
    /// </summary>
    public interface IPremiumOffersService
    {
        Task<List<PremiumOfferDto>> GetOffersAsync();
    }
}
