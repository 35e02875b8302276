/*
 * Sends a request to the API host chosen from settings, and falls back to the other known domains
 * when that host gives no usable reply. The public SendAsync sends through the private overload,
 * which builds the URI and never throws, then uses CheckIsExpectedResponseAsync to judge each
 * reply. The first domain that passes wins. If none passes, the first domain's reply is returned,
 * and that reply can be null.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Extensions;
using NorroNix.Domain.Services;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace NorroNix.Http.Services
{
    internal class AtlasHttpMessageHandler : IAtlasHttpMessageHandler
    {
        private readonly HttpClient _httpClient;
        private readonly ILogger<AtlasHttpMessageHandler> _logger;
        private readonly ISettingsService _settingsService;

        public AtlasHttpMessageHandler(
            ILogger<AtlasHttpMessageHandler> logger,
            IHttpClientFactory httpClientFactory,
            ISettingsService settingsService)
        {
            _logger = logger;
            _settingsService = settingsService;
            // One client from the "default" named registration is kept for the handler's lifetime
            // and shared by requests to every domain.
            _httpClient = httpClientFactory.CreateClient("default");
        }

        public async Task<HttpResponseMessage> SendAsync(AtlasHttpRequest request, CancellationToken cancellationToken)
        {
            // A token that is already cancelled yields null without sending anything, so callers
            // must handle a null response.
            if (cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            var firstDomain = GetDomainName();

            _logger.Log(LogLevel.Information, "Sending request to " + firstDomain + request.Endpoint);

            var firstResponse = await SendAsync(request, firstDomain, cancellationToken);

            // Failover runs only when the first reply is missing, failed to send, or is a
            // non-success response without a recognisable error body.
            if (!await CheckIsExpectedResponseAsync(firstResponse, cancellationToken))
            {
                _logger.LogWarning(firstDomain + " domain didn't reply with expected response trying others.");
                // Every DomainName member is tried in enum value order, except one whose name
                // equals the first domain. With a manual host name, no member is excluded.
                foreach (var domain in ((DomainName[])Enum.GetValues(typeof(DomainName))).Where(d => d.GetName() != firstDomain))
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    _logger.Log(LogLevel.Information, $"Sending request to {domain}{request.Endpoint}.");
                    var response = await SendAsync(request, domain.GetName(), cancellationToken);

                    if (await CheckIsExpectedResponseAsync(response, cancellationToken))
                    {
                        _logger.LogInformation($"{domain} domain for {request.Endpoint} endpoint replied with expected response.");
                        return response;
                    }

                    _logger.LogWarning($"{domain} domain for {request.Endpoint} endpoint didn't reply with expected response trying others.");
                }
            }

            // Reached when the first reply was acceptable, when cancellation stopped the loop, or
            // when no other domain passed. In the last two cases the returned reply may be null or
            // unsuccessful.
            _logger.LogInformation("Returning first response.");

            return firstResponse;
        }

        public Task<HttpResponseMessage> SendAsync(AtlasHttpRequest request) => SendAsync(request, CancellationToken.None);

        private Uri BuildUri(AtlasHttpRequest request, string domainName)
        {
            var product = request.WebService.GetName().ToLower();
            var normalizedDomainName = domainName.ToLower();
            var baseAddress = Enum.IsDefined(typeof(DomainName), domainName) ? $"https://{product}.{normalizedDomainName}.com" : $"https://{product}.{normalizedDomainName}";
            var baseUri = new Uri(baseAddress);

            return new Uri(baseUri, request.Endpoint);
        }

        private async Task<bool> CheckIsExpectedResponseAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            try
            {
                if (response == null)
                {
                    return false;
                }

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                // A non-success reply still counts as expected when its body deserializes to an
                // AtlasHttpErrorResponse with Error set, so a structured API error stops failover.
                var content = await response.Content.ReadAsStringAsync(cancellationToken);
                var deserializedContent = JsonConvert.DeserializeObject<AtlasHttpErrorResponse>(content);

                return deserializedContent?.Error != null;
            }
            catch
            {
                // Unreadable content or invalid JSON is treated as an unexpected reply.
                return false;
            }
        }

        private string GetDomainName()
        {
            // The custom host is used only when the resolution type is Manual and a host name is
            // set; otherwise the default domain is used.
            if (_settingsService.ApiResolutionType != ApiResolutionType.Manual || string.IsNullOrEmpty(_settingsService.ApiResolutionHostname))
            {
                return DomainName.NorroNix.GetName();
            }

            return _settingsService.ApiResolutionHostname;
        }

        /// <summary>
        /// Any exception while building or sending is logged and turned into null, including an
        /// invalid URI or a cancelled send. The caller's failover logic therefore treats it as an
        /// unexpected reply.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsync(AtlasHttpRequest request, string domainName, CancellationToken cancellationToken)
        {
            try
            {
                var message = new HttpRequestMessage(request.HttpMethod, BuildUri(request, domainName));
                if (!string.IsNullOrWhiteSpace(request.Bearer))
                {
                    message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", request.Bearer);
                }

                if (!string.IsNullOrWhiteSpace(request.JsonPayload))
                {
                    message.Content = new StringContent(request.JsonPayload, Encoding.UTF8, "application/json");
                }

                return await _httpClient.SendAsync(message, cancellationToken);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, domainName + request.Endpoint + " domain failed to send request.");

                return null;
            }
        }
    }
}
