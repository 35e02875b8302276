/*
 * Queries the best-server endpoint by server id, by a pair of groups, or by group and location,
 * and returns the first server in the reply. Each public method only builds a query string. The
 * shared private method fetches a bearer token, sends a GET through the HTTP message handler, and
 * deserializes a snake-case JSON array. Failures such as a missing token, a null response, a
 * failed status or a thrown exception end in null rather than an exception.
 */
using System.Net.Http;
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

internal class BestServerApi : IBestServerApi
{
    private readonly IAnalyticsService _analyticsService;
    private readonly IAtlasHttpMessageHandler _atlasHttpMessageHandler;
    private readonly IAuthorizationService _authorizationService;

    private readonly ILogger<BestServerApi> _logger;

    public BestServerApi(IAuthorizationService authorizationService,
        ILogger<BestServerApi> logger,
        IAnalyticsService analyticsService,
        IAtlasHttpMessageHandler atlasHttpMessageHandler)
    {
        _authorizationService = authorizationService;
        _logger = logger;
        _analyticsService = analyticsService;
        _atlasHttpMessageHandler = atlasHttpMessageHandler;
    }

    public Task<BestServerResponse?> GetBestServerAsync(int serverId, CancellationToken token)
    {
        return GetServer($"serverId={serverId}", token);
    }

    public Task<BestServerResponse?> GetBestServerByGroupAsync(int groupId, int standardGroupId, CancellationToken token)
    {
        // The groupId key is repeated to send both groups. For example, groupId 5 with standard
        // group 2 gives "groupId=5&groupId=2".
        return GetServer($"groupId={groupId}&groupId={standardGroupId}", token);
    }

    public Task<BestServerResponse?> GetBestServerByLocationAsync(int groupId, int locationId, CancellationToken token)
    {
        return GetServer($"groupId={groupId}&locationId={locationId}", token);
    }

    private async Task<BestServerResponse?> GetServer(string queryPath, CancellationToken cancellationToken)
    {
        try
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            // Without a non-blank token no request is sent.
            var token = await _authorizationService.GetTokenAsync(cancellationToken);
            if (string.IsNullOrWhiteSpace(token))
            {
                return null;
            }

            var request = new AtlasHttpRequest(AtlasWebService.Api, HttpMethod.Get, $"{Endpoints.BestServerApiEndpoint}?{queryPath}")
            {
                Bearer = token
            };

            var response = await _atlasHttpMessageHandler.SendAsync(request, cancellationToken);
            if (response is null)
            {
                return null;
            }

            // The body is read before the status check so that a failed reply's text can be
            // logged.
            var data = await response.Content.ReadAsStringAsync(cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                _logger
                    .Log(LogLevel.Information, $"Get servers failed: {data}.");
                return null;
            }

            var servers = JsonConvert.DeserializeObject<IList<BestServerResponse>>(data,
                JsonSerializerSettingsProvider.SnakeCaseSerializer);

            // An empty array gives null, meaning no server was found.
            return servers.FirstOrDefault();
        }
        catch (OperationCanceledException ex)
        {
            _logger.LogError(ex, "GetServer: Operation was canceled");
            return null;
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"GetServer: Unexpected error occured with query {queryPath}.");
            await _analyticsService.RecordExceptionAsync(e).ConfigureAwait(false);
            return null;
        }
    }
}
