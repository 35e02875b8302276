/*
 * Fetches the server list with one GET sent without a bearer token and deserializes the snake_case
 * JSON body into a ServerListResponse. A null response, a non-success status and any thrown
 * exception all give null, so callers only check for null. Exceptions are also logged and recorded
 * through the analytics service.
 */
using NorroNix.Connections.Data.Dto;
using NorroNix.Connections.Data.Resources;
using NorroNix.Connections.Data.Services.Contracts;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Services;
using NorroNix.Domain.Settings;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace NorroNix.Connections.Data.Services;

internal class ServerListApi : IServerListApi
{
    private readonly IAnalyticsService _analyticsService;
    private readonly IAtlasHttpMessageHandler _atlasHttpMessageHandler;

    private readonly ILogger<ServerListApi> _logger;

    public ServerListApi(ILogger<ServerListApi> logger, IAnalyticsService analyticsService,
        IAtlasHttpMessageHandler atlasHttpMessageHandler)
    {
        _logger = logger;
        _analyticsService = analyticsService;
        _atlasHttpMessageHandler = atlasHttpMessageHandler;
    }

    public async Task<ServerListResponse?> GetServersAsync()
    {
        try
        {
            // This call takes no token and needs no bearer, so it cannot be cancelled by the
            // caller.
            var response =
                await _atlasHttpMessageHandler.SendAsync(new AtlasHttpRequest(AtlasWebService.Api, HttpMethod.Get,
                    Endpoints.ServersListEndpoint));
            // A null from the handler means no response was obtained, and unlike the other failure
            // paths nothing is logged here.
            if (response is null)
            {
                return null;
            }

            var data = await response.Content.ReadAsStringAsync();

            // Non-success responses are logged at Information level with status and body, then
            // treated like a missing response.
            if (!response.IsSuccessStatusCode)
            {
                _logger
                    .Log(LogLevel.Information,
                        $"GetServersAsync: failed with status code {response.StatusCode} and body: {data}.");
                return null;
            }

            // A literal JSON null body also deserializes to null, while malformed JSON throws and
            // ends in the catch below.
            return JsonConvert.DeserializeObject<ServerListResponse>(data,
                JsonSerializerSettingsProvider.SnakeCaseSerializer);
        }
        catch (Exception e)
        {
            // No exception type is handled separately here, so every one is logged and recorded
            // before null is returned.
            _logger.LogError(e, "GetServersAsync: Unexpected error occured.");
            await _analyticsService.RecordExceptionAsync(e).ConfigureAwait(false);
            return null;
        }
    }
}
