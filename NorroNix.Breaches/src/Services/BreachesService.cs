/*
 * Registers an email address, lists its breaches, resolves a breach and deletes an email through
 * authorized requests to the Traps web service. Each public method gets a bearer token from the
 * authorization service and builds an AtlasHttpRequest for an endpoint from EndPoints. It sends
 * the request through the message handler and turns the response into a Result or a breach list.
 * The only state is the three injected services, and the shown code needs no set order of calls.
 */
using NorroNix.Breaches.Resources;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Dto.Breaches;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Services;
using NorroNix.Domain.Settings;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace NorroNix.Breaches.Services
{
    /// <summary>
    /// Each call fetches a fresh token and catches every exception, so callers get null or a Result
    /// and never an exception.
    /// </summary>
    internal class BreachesService : IBreachesService
    {
        /// <summary>
        /// Every request goes through this handler. Each method gives it the Traps service, an HTTP
        /// method, an endpoint and the bearer token.
        /// </summary>
        private readonly IAtlasHttpMessageHandler _atlasHttpMessageHandler;
        private readonly IAuthorizationService _authorizationService;
        private readonly ILogger<BreachesService> _logger;

        /// <summary>
        /// The dependencies are stored without checks. A null one would only show up as an
        /// exception inside a method's try block, and that block turns it into the generic failure.
        /// </summary>
        public BreachesService(IAtlasHttpMessageHandler atlasHttpMessageHandler, 
            ILogger<BreachesService> logger,
            IAuthorizationService authorizationService)
        {
            _atlasHttpMessageHandler = atlasHttpMessageHandler;
            _logger = logger;
            _authorizationService = authorizationService;
        }

        /// <summary>
        /// Sends a DELETE with no payload to the endpoint built from emailId. The result is
        /// Success, the server's error message, the status code name, or one of the fixed messages
        /// for no token, a null response or an exception.
        /// </summary>
        public async Task<Result> DeleteEmailAsync(int emailId)
        {
            try
            {
                // The token fetch cannot be cancelled by the caller.
                var token = await _authorizationService.GetTokenAsync(CancellationToken.None);
                if (string.IsNullOrWhiteSpace(token))
                    return Result.Failure("Not signed in.");

                var request = new AtlasHttpRequest(AtlasWebService.Traps, HttpMethod.Delete, EndPoints.CreateDeleteEmailEndpoint(emailId))
                {
                    Bearer = token,
                };
                var response = await _atlasHttpMessageHandler.SendAsync(request);
                if (response == null)
                    return Result.Failure("Response returned null.");

                var content = await response.Content.ReadAsStringAsync();
                // The body is parsed before the status is checked. A failing response without an
                // error object gives its status code as the failure.
                var err = JsonConvert.DeserializeObject<AtlasHttpErrorResponse>(content);
                // Example: a 404 whose body is "{}" gives a non-null err with no Error, so the
                // result is Failure("NotFound"), the HttpStatusCode enum name.
                return response.IsSuccessStatusCode
                    ? Result.Success()
                    : Result.Failure(err?.Error?.Message ?? response.StatusCode.ToString());
            }
            catch (Exception ex)
            {
                // Any failure, including one in the token fetch, is logged and reduced to a
                // generic message.
                _logger.LogError(ex, "DeleteEmail: Unexpected error occured.");
                return Result.Failure("Unexpected error.");
            }
        }

        /// <summary>
        /// Returns null for no token, no response, a failing status or any exception. An empty list
        /// means the server sent none.
        /// </summary>
        public async Task<IList<EmailBreaches>> GetBreachesAsync()
        {
            try
            {
                var token = await _authorizationService.GetTokenAsync(CancellationToken.None);
                if (string.IsNullOrWhiteSpace(token))
                    return null;

                var request = new AtlasHttpRequest(AtlasWebService.Traps, HttpMethod.Get, EndPoints.BreachesEndPoint)
                {
                    Bearer = token,
                };
                // The null check has to come before Content is read on the next line.
                var response = await _atlasHttpMessageHandler.SendAsync(request);
                if (response == null)
                    return null;

                var content = await response.Content.ReadAsStringAsync();
                // Only a success status parses the body, and it uses the snake-case settings. The
                // error parses in the other methods use default settings.
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<IList<EmailBreaches>>(content, JsonSerializerSettingsProvider.SnakeCaseSerializer);

                // A failing status is logged at information level with only its status code. The
                // body is read but not logged.
                _logger.LogInformation($"GetBreachesAsync: failed with status code {response.StatusCode}.");
                return null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "GetBreachesAsync: Unexpected error occured.");
                return null;
            }
        }

        /// <summary>
        /// Sends a PUT with no payload to the endpoint built from breachId. Its results match those
        /// of DeleteEmailAsync.
        /// </summary>
        public async Task<Result> ResolveBreachAsync(int breachId)
        {
            try
            {
                var token = await _authorizationService.GetTokenAsync(CancellationToken.None);
                if (string.IsNullOrWhiteSpace(token))
                    return Result.Failure("Not signed in.");

                var request = new AtlasHttpRequest(AtlasWebService.Traps, HttpMethod.Put, EndPoints.CreateResolveBreachEndpoint(breachId))
                {
                    Bearer = token
                };
                var response = await _atlasHttpMessageHandler.SendAsync(request);
                if (response == null)
                    return Result.Failure("Response returned null.");

                var content = await response.Content.ReadAsStringAsync();
                // This has the same order as in DeleteEmailAsync, so a failing response without an
                // error object gives its status code.
                var err = JsonConvert.DeserializeObject<AtlasHttpErrorResponse>(content);
                return response.IsSuccessStatusCode
                    ? Result.Success()
                    : Result.Failure(err?.Error?.Message ?? response.StatusCode.ToString());
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "ResolveBreaches: Unexpected error occured.");
                return Result.Failure("Unexpected error.");
            }
        }

        public async Task<Result> SetEmailAsync(string email)
        {
            try
            {
                // An empty or blank address fails without contacting the server.
                if(string.IsNullOrWhiteSpace(email)) 
                    return Result.Failure("Email is empty.");

                string token = await _authorizationService.GetTokenAsync(CancellationToken.None);
                if (string.IsNullOrWhiteSpace(token))
                    return Result.Failure("Not signed in.");

                // The payload is an object with a single email property, serialized with the same
                // settings used to read breaches.
                string jsonPayload = JsonConvert.SerializeObject(new { email }, JsonSerializerSettingsProvider.SnakeCaseSerializer);
                var request = new AtlasHttpRequest(AtlasWebService.Traps, HttpMethod.Post, EndPoints.EmailEndPoint)
                {
                    Bearer = token,
                    JsonPayload = jsonPayload
                };
                var response = await _atlasHttpMessageHandler.SendAsync(request);
                if (response == null)
                    return Result.Failure("Response returned null.");

                string content = await response.Content.ReadAsStringAsync();
                // Because this parse comes before the status check, a body that is not valid JSON
                // throws even on a success status. The catch then reports "Unexpected error." The
                // same holds in DeleteEmailAsync and ResolveBreachAsync.
                var err = JsonConvert.DeserializeObject<AtlasHttpErrorResponse>(content);
                return response.IsSuccessStatusCode
                    ? Result.Success()
                    : Result.Failure(err?.Error?.Message ?? response.StatusCode.ToString());

            }
            catch (Exception ex)
            {
                // The exception is logged with a fixed method label, and the caller gets only the
                // generic message.
                _logger.LogError(ex, "SetEmailAsync: Unexpected error occured.");
                return Result.Failure("Unexpected error.");
            }
        }
    }
}
