/*
 * Fetches tracker statistics over HTTP from the URL held in settings, using the named "default"
 * client, and parses the body into a TrackersInfo. A token cancelled beforehand, a non-success
 * status and any exception from the request or the parser all end in null, so callers only check
 * for null. A successful but empty tracker list also comes back as null.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Domain.Services;
using NorroNix.Shield.Dto;
using NorroNix.Shield.Services.Contracts;
using Microsoft.Extensions.Logging;
namespace NorroNix.Shield.Services;

internal class AtlasShieldApi : IAtlasShieldApi
{
    private readonly HttpClient _httpClient;
    private readonly ILogger<AtlasShieldApi> _logger;
    private readonly ISettingsService _settingsService;

    public AtlasShieldApi(IHttpClientFactory httpClientFactory, ILogger<AtlasShieldApi> logger, ISettingsService settingsService)
    {
        _httpClient = httpClientFactory.CreateClient("default");
        _logger = logger;
        _settingsService = settingsService;
    }
    
    public async Task<TrackersInfo?> GetTrackersAsync(CancellationToken cancellationToken)
    {
        // Checked only once, before the request; cancellation during the request throws and is
        // handled by the catch below.
        if (cancellationToken.IsCancellationRequested)
        {
            return null;
        }

        try
        {
            // The address is a setting whose default is a fixed private IP reached inside the
            // tunnel, so the call then only succeeds while the tunnel is up.
            var response = await _httpClient.GetAsync(_settingsService.TrackerStatsUrl, cancellationToken);

            var content = await response.Content.ReadAsStringAsync(cancellationToken);

            // A failed status is logged at information level, not error, and the body read above
            // is discarded.
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogInformation(
                    "GetTrackersAsync: failed with status code {StatusCode}.",
                    response.StatusCode);
                return null;
            }

            // An empty body makes the parser throw, which lands in the catch below rather than
            // reaching the caller.
            return content.ParseTrackerInfoFromResponse();
        }
        catch (Exception ex)
        {
            // This also catches OperationCanceledException, so a token cancelled mid-request
            // yields null instead of propagating.
            _logger.LogError(ex, "GetTrackersAsync: Unexpected error occurred.");
            return null;
        }
    }
}
