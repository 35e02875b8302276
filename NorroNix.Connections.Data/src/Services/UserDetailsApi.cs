/*
 * Fetches the current user's account data from AtlasWebService.Service1 with a bearer token. It
 * gets the token from the authorization service and sends the request through the shared message
 * handler. A successful body is then deserialized into UserResponse. Every outcome becomes a
 * (Result, UserResponse?) pair, and every failure, including a caught exception, returns
 * Result.Failure with a null response instead of throwing.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Services;
using NorroNix.Domain.Settings;
using NorroNix.Connections.Data.Dto;
using NorroNix.Connections.Data.Services.Contracts;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Net;

namespace NorroNix.Connections.Data.Services;

internal class UserDetailsApi : IUserDetailsApi
{
    private readonly string _endpoint = "/v3/user";
    private readonly IAtlasHttpMessageHandler _atlasHttpMessageHandler;
    private readonly IAuthorizationService _authorizationService;
    private readonly ILogger<UserDetailsApi> _logger;

    public UserDetailsApi(IAuthorizationService authorizationService,
                          ILogger<UserDetailsApi> logger,
                          IAtlasHttpMessageHandler atlasHttpMessageHandler)
    {
        _authorizationService = authorizationService;
        _logger = logger;
        _atlasHttpMessageHandler = atlasHttpMessageHandler;
    }

    public async Task<(Result, UserResponse?)> GetUserDetailsAsync(CancellationToken cancellationToken)
    {
        try
        {
            // Cancellation before any work gives a plain failure with no log entry, unlike a later
            // thrown cancellation.
            if (cancellationToken.IsCancellationRequested)
            {
                return (Result.Failure(string.Empty), null);
            }

            var token = await _authorizationService.GetTokenAsync(cancellationToken);
            // With a null, empty or whitespace token, the server is never contacted.
            if (string.IsNullOrWhiteSpace(token))
            {
                return (Result.Failure(string.Empty), null);
            }

            var request = new AtlasHttpRequest(AtlasWebService.Service1, HttpMethod.Get, _endpoint)
            {
                Bearer = token!
            };

            var response = await _atlasHttpMessageHandler.SendAsync(request, cancellationToken);
            if (response == null)
            {
                return (Result.Failure(string.Empty), null);
            }

            // Do not add error log entry in this case. This is expected in case 2FA token/jwt got expired.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // The message is the status name "Unauthorized", which lets callers tell an
                // expired login from other failures, whose message is empty.
                return (Result.Failure(response.StatusCode.ToString()), null);
            }

            // The body is read before the success check so that a failed response's body can be
            // logged.
            var responseContent = await response.Content.ReadAsStringAsync(cancellationToken);

            if (response.IsSuccessStatusCode)
            {
                // DeserializeObject can return null, for example for an empty body, so Success may
                // come with a null response.
                var userResponse = JsonConvert.DeserializeObject<UserResponse>(responseContent, JsonSerializerSettingsProvider.SnakeCaseSerializer);
                return (Result.Success(), userResponse);
            }

            // Use Information log level here, no need for more specific type of log level.
            _logger.LogInformation("GetUserDetailsAsync failed: {content}.", responseContent);
            return (Result.Failure(string.Empty), null);
        }
        catch (OperationCanceledException ex)
        {
            // Reached when an awaited call throws on cancellation; TaskCanceledException,
            // including an HttpClient timeout, also derives from OperationCanceledException.
            _logger.LogError(ex, "GetUserDetailsAsync: Operation was canceled.");
            return (Result.Failure(string.Empty), null);
        }
        catch (HttpRequestException ex)
        {
            _logger.LogError(ex, "GetUserDetailsAsync: Http request error occurred.");
            return (Result.Failure(string.Empty), null);
        }
        catch (Exception ex)
        {
            // Catches anything else, such as a JsonReaderException from malformed JSON, so it
            // reaches the caller as a failure Result.
            _logger.LogError(ex, "GetUserDetailsAsync: Unexpected error occurred.");
            return (Result.Failure(string.Empty), null);
        }
    }
}
