/*
 * Fetches the plan list from the backend's v2/plans endpoint and deserializes its snake-case JSON
 * into PremiumPrices. Each failure path returns null: no response, a non-success status, or any
 * exception. Callers therefore only need to test for null.
 */
namespace NorroNix.Promotions.Services;

using System;
using System.Net.Http;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Services;
using NorroNix.Domain.Settings;
using NorroNix.Promotions.Dto;
using NorroNix.Promotions.Services.Contracts;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

internal class PremiumPriceApi : IPremiumPriceApi {
    private const string Endpoint = "v2/plans";

    private readonly IAnalyticsService _analyticsService;
    private readonly ILogger<PremiumPriceApi> _logger;
    private readonly IAtlasHttpMessageHandler _atlasHttpMessageHandler;

    public PremiumPriceApi(ILogger<PremiumPriceApi> logger, IAnalyticsService analyticsService,
        IAtlasHttpMessageHandler atlasHttpMessageHandler) {
        _logger = logger;
        _analyticsService = analyticsService;
        _atlasHttpMessageHandler = atlasHttpMessageHandler;
    }

    public async Task<PremiumPrices?> GetPremiumPriceAsync() {
        try {
            var request = new AtlasHttpRequest(AtlasWebService.AtlasBackend, HttpMethod.Get, Endpoint);
            var response = await _atlasHttpMessageHandler.SendAsync(request);

            if (response == null) {
                return null;
            }

            // The body is read before the status check so that a failed response's body can be
            // logged too.
            var responseContent = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode) {
                // Deserialization can itself return null or throw; a throw lands in the catch
                // below.
                return JsonConvert.DeserializeObject<PremiumPrices>(responseContent,
                    JsonSerializerSettingsProvider.SnakeCaseSerializer);
            }

            // Non-success statuses are logged at information level, not as errors.
            _logger.LogInformation(
                $"GetPremiumPriceAsync: failed with status code {response.StatusCode} and body: {responseContent}.");
            return null;
        } catch (Exception ex) {
            _logger.LogError(ex, "GetPremiumPriceAsync: Unexpected error occured.");
            await _analyticsService.RecordExceptionAsync(ex);
            return null;
        }
    }
}
