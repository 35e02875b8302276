/*
 * Posts a registration-style request to a server and turns the reply into a RegisterResponse. Each
 * call fetches a bearer token, serializes the request with the snake-case JSON settings, posts it
 * over HTTPS and deserializes a successful reply with the same settings. Every failure path
 * returns null instead of throwing, including a missing token, a non-success status, cancellation
 * and any exception, so callers test only for null.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Connections.Electra.Dto;
using NorroNix.Connections.Electra.Services.Contracts;
using NorroNix.Domain.Services;
using NorroNix.Domain.Settings;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace NorroNix.Connections.Electra.Services
{
    public class AuthorizationApi : IAuthorizationApi
    {
        private readonly IAuthorizationService _authorizationService;
        private readonly HttpClient _httpClient;
        private readonly ILogger<AuthorizationApi> _logger;

        public AuthorizationApi(IAuthorizationService authorizationService, IHttpClientFactory httpClientFactory, ILogger<AuthorizationApi> logger)
        {
            _authorizationService = authorizationService;
            _logger = logger;
            // Named client "default" from the factory, created once per instance.
            _httpClient = httpClientFactory.CreateClient("default");
        }

        public async Task<RegisterResponse> RegisterClientAsync(RegisterRequest request, string url, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            try
            {
                // The token fetch ignores the caller's token, so cancellation takes effect only at
                // the send and read steps.
                var token = await _authorizationService.GetTokenAsync(CancellationToken.None);
                if (string.IsNullOrWhiteSpace(token))
                {
                    return null;
                }

                var serializedContent = JsonConvert.SerializeObject(request, JsonSerializerSettingsProvider.SnakeCaseSerializer);

                var httpRequest = new HttpRequestMessage(HttpMethod.Post, "https://" + url);

                httpRequest.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);

                // A request that serializes to blank text is sent without a body.
                if (!string.IsNullOrWhiteSpace(serializedContent))
                {
                    httpRequest.Content = new StringContent(serializedContent, Encoding.UTF8, "application/json");
                }

                var response = await _httpClient.SendAsync(httpRequest, cancellationToken);

                // The body is read before the status check, but on failure only the status code is
                // logged.
                var responseContentString = await response.Content.ReadAsStringAsync(cancellationToken);

                if (response.IsSuccessStatusCode)
                {
                    // A JSON null body deserializes to null, which callers treat the same as a
                    // failure.
                    var responseData = JsonConvert.DeserializeObject<RegisterResponse>(responseContentString, JsonSerializerSettingsProvider.SnakeCaseSerializer);

                    _logger.Log(LogLevel.Information, $"RegisterClientAsync: success with status code {response.StatusCode}");

                    return responseData;
                }

                _logger.Log(LogLevel.Information, $"RegisterClientAsync: failed with status code {response.StatusCode}.");

                return null;
            }
            catch (TaskCanceledException ex)
            {
                _logger.Log(LogLevel.Error, ex, "RegisterClientAsync: Operation was canceled.");
                return null;
            }
            catch (Exception ex)
            {
                _logger.Log(LogLevel.Error, ex, "RegisterClientAsync: Unexpected error occured.");
                return null;
            }
        }
    }
}
