/*
 * Posts events as one JSON bundle to the /v1/event endpoint of the Hermes web service and reports
 * the outcome as a bool. Empty input, a null response, a non-success status and any exception all
 * give false. A non-success status and any exception are also logged, so callers only need to
 * check for false and retry.
 */
using System;
using NorroNix.Analytics.Hermes.Dto;
using NorroNix.Analytics.Hermes.Services.Contracts;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Services;
using NorroNix.Domain.Settings;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace NorroNix.Analytics.Hermes.Services
{
    internal class HermesAnalyticsApi : IHermesAnalyticsApi
    {
        private readonly IAtlasHttpMessageHandler _atlasHttpMessageHandler;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly ILogger<HermesAnalyticsApi> _logger;
        private readonly string _endpoint = "/v1/event";

        public HermesAnalyticsApi(IAtlasHttpMessageHandler atlasHttpMessageHandler, ILogger<HermesAnalyticsApi> logger,
            IDateTimeProvider dateTimeProvider)
        {
            _atlasHttpMessageHandler = atlasHttpMessageHandler;
            _logger = logger;
            _dateTimeProvider = dateTimeProvider;
        }

        public async Task<bool> SendEventsAsync(IList<HermesEvent> events)
        {
            try
            {
                // Nothing to send counts as failure, so an empty or null batch never returns true.
                if (events == null || events.Count == 0)
                {
                    return false;
                }

                var eventDto = new HermesEventDto
                {
                    BundleTimestamp = _dateTimeProvider.Timestamp(),
                    Events = events
                };

                var payload = JsonConvert.SerializeObject(eventDto, JsonSerializerSettingsProvider.SnakeCaseSerializer);

                var httpRequest = new AtlasHttpRequest(AtlasWebService.Hermes, HttpMethod.Post, _endpoint)
                {
                    JsonPayload = payload
                };

                var response = await _atlasHttpMessageHandler.SendAsync(httpRequest);

                if (response is null)
                {
                    return false;
                }

                var body = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                // Only a failed send's body is parsed, so any body of a success counts as sent.
                var deserializedErrorResponse = JsonConvert.DeserializeObject<AtlasHttpErrorResponse>(body);

                // If the body is not a JSON error object, deserialization or the Error access
                // throws, and the catch logs an unexpected error and still returns false.
                _logger.Log(LogLevel.Warning,
                    $"SendEventsAsync, failed with status code: {response.StatusCode}. Body: {deserializedErrorResponse.Error.Message}");

                return false;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"SendEventsAsync: Unexpected error occured.");
                return false;
            }
        }
    }
}
