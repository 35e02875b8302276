/*
 * Carries a list of offers and a string-keyed dictionary of updated offers.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace NorroNix.Promotions.Dto.Payments
{
	public class OfferInfo
	{
		public IList<Offer> Plans { get; set; }
		public IDictionary<string, UpdatedOffer> UpdatedPlans { get; set; }
	}
}
