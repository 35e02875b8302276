/*
 * Posts the login request as snake case JSON to the join path and maps the reply to a Result,
 * turning every exception into a generic failure.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using NorroNix.Authorization.Dto;
using NorroNix.Authorization.Resources;
using NorroNix.Authorization.Services.Contracts;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Services;
using NorroNix.Domain.Settings;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace NorroNix.Authorization.Services;

internal class LogInApiClient : ILogInApiClient
{
    private readonly IAtlasHttpMessageHandler _atlasHttpMessageHandler;
    private readonly ILogger<LogInApiClient> _logger;

    public LogInApiClient(ILogger<LogInApiClient> logger, IAtlasHttpMessageHandler atlasHttpMessageHandler)
    {
        _logger = logger;
        _atlasHttpMessageHandler = atlasHttpMessageHandler;
    }

    public async Task<Result> LogInRequestAsync(LoginRequest request)
    {
        try
        {
            // Build request.
            string jsonPayload = JsonConvert.SerializeObject(request, JsonSerializerSettingsProvider.SnakeCaseSerializer);
            var loginRequest = new AtlasHttpRequest(AtlasWebService.New_API, HttpMethod.Post, Endpoints.LogInRequest)
            {
                JsonPayload = jsonPayload,
            };

            var response = await _atlasHttpMessageHandler.SendAsync(loginRequest);

            if (response is null)
            {
                return Result.Failure("Response returned null.");
            }

            var body = await response.Content.ReadAsStringAsync();

            // The body is parsed as an error reply before the status is checked, so a body that is
            // not JSON throws even on a success status and ends as the generic failure.
            var errorResponse = JsonConvert.DeserializeObject<AtlasHttpErrorResponse>(body);

            // On failure the message comes from the body's error object; if that object or the
            // body is missing, the null dereference throws and the catch returns "Unexpected
            // error."
            return response.IsSuccessStatusCode ? Result.Success() : Result.Failure(errorResponse!.Error!.Message);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"{nameof(LogInRequestAsync)}: Unexpected error occured.");
            // Exceptions are logged and never rethrown, so callers only ever see a failed Result.
            return Result.Failure("Unexpected error.");
        }
    }
}
