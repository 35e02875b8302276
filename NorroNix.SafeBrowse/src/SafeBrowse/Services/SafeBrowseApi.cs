/*
 * Fetches tracker statistics over HTTP with the factory's "default" named client and parses the
 * body with ParseTrackerInfoFromResponse. Every failure path ends in a null result: cancellation
 * before the request, a non-success status, or any exception, including parse errors and
 * cancellation mid-request. All of these except the early cancellation are logged.
 */
using NorroNix.TrackerBlocker.Services.Contracts;
using Microsoft.Extensions.Logging;

namespace NorroNix.SafeBrowse.Services;

internal class SafeBrowseApi : ISafeBrowseApi
{
    private const string SafeBrowseUrl = "http://10.25.0.100/v1/trackers/stats";

    private readonly HttpClient _httpClient;
    private readonly ILogger<SafeBrowseApi> _logger;
    public SafeBrowseApi(IHttpClientFactory httpClientFactory, ILogger<SafeBrowseApi> logger)
    {
        _httpClient = httpClientFactory.CreateClient("default");
        _logger = logger;
    }

    public async Task<TrackerBlocker.Dto.TrackersInfo> GetTrackersAsync(CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            // Returns without logging, unlike the other null paths below.
            return null;
        }

        try
        {
            var response = await _httpClient.GetAsync(SafeBrowseUrl, cancellationToken);
            var responseString = await response.Content.ReadAsStringAsync(cancellationToken);
            if (response.IsSuccessStatusCode)
            {
                // This can also be null when the response lists no trackers.
                return responseString.ParseTrackerInfoFromResponse();
            }

            _logger.LogInformation($"GetTrackersAsync: failed with status code {response.StatusCode}.");
            return null;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "GetTrackersAsync: Unexpected error occurred.");
            return null;
        }
    }
}
