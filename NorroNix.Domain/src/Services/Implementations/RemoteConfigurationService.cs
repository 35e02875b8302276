/*
 * Serves the remote configuration from a cached copy. The Api service's remote_config endpoint is
 * fetched, without a bearer token, only on first use or when forceRefresh is set.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Dto.RemoteConfig;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Settings;

namespace NorroNix.Domain.Services.Implementations;

/// <summary>
/// Reads the remote configuration from the Api service and keeps the last one read; a failed read
/// keeps the previous configuration.
/// </summary>
internal class RemoteConfigurationService : IRemoteConfigurationService
{
    private const string Endpoint = "/v1/remote_config";

    private readonly IAtlasHttpMessageHandler _atlasHttpMessageHandler;
    private readonly ILogger<RemoteConfigurationService> _logger;
    private RemoteConfig? _configuration;

    public RemoteConfigurationService(IAtlasHttpMessageHandler atlasHttpMessageHandler, ILogger<RemoteConfigurationService> logger)
    {
        _atlasHttpMessageHandler = atlasHttpMessageHandler;
        _logger = logger;
    }

    public async Task<RemoteConfig?> GetConfigurationAsync(bool forceRefresh = false)
    {
        // On a cache hit, the last successful read is reused until a forced refresh.
        if (_configuration != null && !forceRefresh)
        {
            return _configuration;
        }

        try
        {
            // No bearer token is set, unlike the User and Bndw calls in the other services.
            var response = await _atlasHttpMessageHandler.SendAsync(new AtlasHttpRequest(AtlasWebService.Api, HttpMethod.Get, Endpoint));

            // A null or non-success response leaves _configuration untouched, so callers get the
            // last good copy, or null if none was ever read.
            if (response?.IsSuccessStatusCode == true)
            {
                _configuration = JsonConvert.DeserializeObject<RemoteConfig>(await response.Content.ReadAsStringAsync(),
                    JsonSerializerSettingsProvider.SnakeCaseSerializer);
            }
        }
        catch (Exception exception)
        {
            // Exceptions, including unreadable JSON, are logged and swallowed, so callers see the
            // previous value.
            _logger.LogError(exception, "Failed to read the remote configuration.");
        }

        // Can be null after a first failure, which DataCapService reads as a limit of 0.
        return _configuration;
    }
}
