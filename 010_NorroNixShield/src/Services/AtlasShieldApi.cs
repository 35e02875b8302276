using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Shield.Dto;
using NorroNix.Shield.Services.Contracts;
using Microsoft.Extensions.Logging;
namespace NorroNix.Shield.Services;

internal class AtlasShieldApi : IAtlasShieldApi
{
    private const string SafeBrowseUrl = "http://10.25.0.100/v1/trackers/stats";

    private readonly HttpClient _httpClient;
    private readonly ILogger<AtlasShieldApi> _logger;

    public AtlasShieldApi(IHttpClientFactory httpClientFactory, ILogger<AtlasShieldApi> logger)
    {
        _httpClient = httpClientFactory.CreateClient("default");
        _logger = logger;
    }
    
    public async Task<TrackersInfo?> GetTrackersAsync(CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return null;
        }

        try
        {
            // The address is a fixed private IP reached inside the tunnel, so the call only
            // succeeds while the tunnel is up.
            var response = await _httpClient.GetAsync(SafeBrowseUrl, cancellationToken);

            var content = await response.Content.ReadAsStringAsync(cancellationToken);

            // The body is read before the status check, so a failed response still costs a full
            // read.
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogInformation(
                    "GetTrackersAsync: failed with status code {StatusCode}.",
                    response.StatusCode);
                return null;
            }

            return content.ParseTrackerInfoFromResponse();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "GetTrackersAsync: Unexpected error occurred.");
            return null;
        }
    }
}
