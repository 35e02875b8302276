/*
 * Sends token requests to the New_API service through IAtlasHttpMessageHandler and turns the
 * replies into DTOs. Every public method follows one pattern: argument check, request build, send,
 * then null for a null response, a non-success status or any thrown exception, with the last two
 * logged. Blank arguments are checked before the try block, so that ArgumentException reaches the
 * caller while all other errors are swallowed. Replies are read with the snake case serializer, so
 * snake_case JSON fields map onto the Pascal case properties.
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

internal class AuthorizationApiClient : IAuthorizationApiClient
{
    /// <summary>
    /// Sends every request; each method treats a null response from it as a failure.
    /// </summary>
    private readonly IAtlasHttpMessageHandler _atlasHttpMessageHandler;
    private readonly ILogger<AuthorizationApiClient> _logger;

    public AuthorizationApiClient(ILogger<AuthorizationApiClient> logger, IAtlasHttpMessageHandler atlasHttpMessageHandler)
    {
        _logger = logger;
        _atlasHttpMessageHandler = atlasHttpMessageHandler;
    }

    /// <summary>
    /// Sends a GET to the confirmation path with the token as bearer and returns the reply's token
    /// in a VerificationCodeResult.
    /// </summary>
    public async Task<VerificationCodeResult?> ConfirmAuthenticationAsync(string token)
    {
        // JwtTokenShouldBeSet returns true for a blank token, and that is what triggers the throw.
        if (JwtTokenShouldBeSet(token))
        {
            throw new ArgumentException("JWT token should not be empty.", nameof(token));
        }

        try
        {
            // Build request.
            var request = new AtlasHttpRequest(AtlasWebService.New_API, HttpMethod.Get, Endpoints.AuthenticationConfirmation)
            {
                Bearer = token,
            };

            var response = await _atlasHttpMessageHandler.SendAsync(request);

            if (response is null)
            {
                return null;
            }

            // The body is read before the status check so that failed replies can be logged
            // together with it.
            var body = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError($"{nameof(ConfirmAuthenticationAsync)}, failed with status code: {response.StatusCode}. Body: {body}");
                return null;
            }

            // A body that is not valid JSON throws here and is handled by the catch, which also
            // returns null.
            var result = JsonConvert.DeserializeObject<VerificationCodeResult>(body, JsonSerializerSettingsProvider.SnakeCaseSerializer);
            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"{nameof(ConfirmAuthenticationAsync)}: Unexpected error occurred.");
            return null;
        }
    }

    /// <summary>
    /// Posts to the logout path with the bearer token and reports nothing back: null responses,
    /// failed statuses and exceptions are only logged.
    /// </summary>
    public async Task LogOutUserAsync(string token)
    {
        if (JwtTokenShouldBeSet(token))
        {
            throw new ArgumentException("JWT token should not be empty.", nameof(token));
        }

        try
        {
            // Build request.
            var request = new AtlasHttpRequest(AtlasWebService.New_API, HttpMethod.Post, Endpoints.UserLogOut)
            {
                Bearer = token,
            };

            var response = await _atlasHttpMessageHandler.SendAsync(request);

            if (response is null)
            {
                _logger.LogError($"{nameof(LogOutUserAsync)}: Response was null.");
                return;
            }

            // A failed logout is only logged, so the caller cannot tell it apart from a success.
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError($"{nameof(LogOutUserAsync)}, failed with status code: {response.StatusCode}.");
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"{nameof(LogOutUserAsync)}: Unexpected error occurred.");
        }
    }

    /// <summary>
    /// Asks the renew path for a new token, using the current one as bearer.
    /// </summary>
    public async Task<TokenResult?> RenewTokenAsync(string jwtToken)
    {
        if (JwtTokenShouldBeSet(jwtToken))
        {
            throw new ArgumentException("JWT token should not be empty.", nameof(jwtToken));
        }

        try
        {
            // Build request.
            var request = new AtlasHttpRequest(AtlasWebService.New_API, HttpMethod.Get, Endpoints.RenewIdentity)
            {
                Bearer = jwtToken,
            };

            var response = await _atlasHttpMessageHandler.SendAsync(request);

            if (response is null)
            {
                return null;
            }

            var body = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError($"{nameof(RenewTokenAsync)}, failed with status code: {response.StatusCode}. Body: {body}");
                return null;
            }

            var result = JsonConvert.DeserializeObject<TokenResult>(body, JsonSerializerSettingsProvider.SnakeCaseSerializer);
            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"{nameof(RenewTokenAsync)}: Unexpected error occurred.");
            return null;
        }
    }

    /// <summary>
    /// Works like RenewTokenAsync but against the v2 upgrade path.
    /// </summary>
    public async Task<TokenResult?> UpgradeTokenAsync(string jwtToken)
    {
        if (JwtTokenShouldBeSet(jwtToken))
        {
            throw new ArgumentException("JWT token should not be empty.", nameof(jwtToken));
        }

        try
        {
            // Build request.
            var request = new AtlasHttpRequest(AtlasWebService.New_API, HttpMethod.Get, Endpoints.UpgradeIdentity)
            {
                Bearer = jwtToken,
            };

            var response = await _atlasHttpMessageHandler.SendAsync(request);

            if (response is null)
            {
                return null;
            }

            var body = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError($"{nameof(UpgradeTokenAsync)}, failed with status code: {response.StatusCode}. Body: {body}");
                return null;
            }

            var result = JsonConvert.DeserializeObject<TokenResult>(body, JsonSerializerSettingsProvider.SnakeCaseSerializer);
            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"{nameof(UpgradeTokenAsync)}: Unexpected error occurred.");
            return null;
        }
    }

    /// <summary>
    /// Checks with IsNullOrEmpty, so a whitespace code passes here; the code is sent in the path
    /// without a bearer token.
    /// </summary>
    public async Task<TokenResult?> VerifyCodeAsync(string code)
    {
        if (string.IsNullOrEmpty(code))
        {
            throw new ArgumentException("Verification code should not be empty.", nameof(code));
        }

        try
        {
            // Build request.
            var request = new AtlasHttpRequest(AtlasWebService.New_API, HttpMethod.Get, Endpoints.VerifyCodeEndpoint(code));
            var response = await _atlasHttpMessageHandler.SendAsync(request);

            if (response is null)
            {
                return null;
            }

            var body = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError($"{nameof(VerifyCodeAsync)}, failed with status code: {response.StatusCode}. Body: {body}");
                return null;
            }

            var result = JsonConvert.DeserializeObject<TokenResult>(body, JsonSerializerSettingsProvider.SnakeCaseSerializer);
            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"{nameof(VerifyCodeAsync)}: Unexpected error occurred.");
            return null;
        }
    }

    /// <summary>
    /// Returns true when the token is null, empty or whitespace.
    /// </summary>
    private bool JwtTokenShouldBeSet(string jwtToken)
    {
        return string.IsNullOrWhiteSpace(jwtToken);
    }
}
