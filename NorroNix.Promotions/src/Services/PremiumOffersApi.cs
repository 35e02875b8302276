/*
 * Fetches the premium plan listing from the V4 API with a fixed GET query and deserializes it into
 * PremiumPlanOffers. Every failure path yields null rather than an exception: a null response, a
 * non-success status (logged at information level), or any thrown exception, including a
 * deserialization error (logged as an error).
 */
using System;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Services;
using NorroNix.Domain.Settings;
using NorroNix.Promotions.Dto.Payments;
using NorroNix.Promotions.Services.Contracts;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace NorroNix.Promotions.Services
{
    internal class PremiumOffersApi : IPremiumOffersApi
    {
        private readonly IAtlasHttpMessageHandler _atlasHttpMessageHandler;
        private readonly ILogger<PremiumOffersApi> _logger;
        public PremiumOffersApi(IAtlasHttpMessageHandler atlasHttpMessageHandler, ILogger<PremiumOffersApi> logger)
        {
            _atlasHttpMessageHandler = atlasHttpMessageHandler;
            _logger = logger;
        }

        public async Task<PremiumPlanOffers> GetOfferInfoAsync()
        {
            try
            {
                // The query string is fixed, so every call asks for the same store, currency and
                // target; no cancellation token is passed to SendAsync.
                var atlasHttpRequest = new AtlasHttpRequest(AtlasWebService.V4Api, HttpMethod.Get, "v4/plans?tmp_view=1&store=stripe&currency=USD&target=Windows");

                var response = await _atlasHttpMessageHandler.SendAsync(atlasHttpRequest);
                if (response == null)
                {
                    return null;
                }

                // The body is read before the status check, so it is available to both branches,
                // though only the success branch uses it.
                var content = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<PremiumPlanOffers>(content, JsonSerializerSettingsProvider.SnakeCaseSerializer);
                }
                else
                {
                    _logger.LogInformation($"{nameof(GetOfferInfoAsync)}: failed with status code {response.StatusCode}.");
                    return null;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{nameof(GetOfferInfoAsync)}: Unexpected error occurred.");
                return null;
            }
        }
    }
}
