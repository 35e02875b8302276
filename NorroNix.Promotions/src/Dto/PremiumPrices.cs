/*
 * Holds the plan list that the prices endpoint's JSON is deserialized into.
 */
namespace NorroNix.Promotions.Dto;

using System.Collections.Generic;

internal class PremiumPrices {
    public IList<PriceDto> Plans { get; set; }
}
