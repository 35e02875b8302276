/*
 * Abstracts fetching plan prices, where null means no usable data was obtained.
 */
namespace NorroNix.Promotions.Services.Contracts;

using System.Threading.Tasks;
using NorroNix.Promotions.Dto;

internal interface IPremiumPriceApi {
    Task<PremiumPrices?> GetPremiumPriceAsync();
}
