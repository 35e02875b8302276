/*
 * Sends analytics events and handled exceptions to App Center, tagged with environment details and
 * the current user's id. The constructor applies the stored consent and loads the first stored
 * account's Guid as the user id. It then listens for UserDetailsChanged to keep that id current.
 * RecordEvent merges environment info, the id and the event parameters into one property map.
 * RecordExceptionAsync attaches the application log and, when any are found, recent event viewer
 * entries.
 */
using NorroNix.Analytics.AppCenter.Services.Contracts;
using NorroNix.Analytics.AppCenter.Wrappers;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;
using Microsoft.AppCenter.Crashes;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NorroNix.Analytics.AppCenter.Services
{
    internal class AnalyticsService : IAnalyticsService, IMessageHandler<UserDetailsChanged>
    {
        private readonly IAppCenterApi _appCenterApi;
        private readonly IEnvironmentInfo _environmentInfo;
        private readonly ILogRetrievalService _logRetrievalService;

        /// <summary>
        /// Holds the user id last sent to the SDK and is copied into every event; it stays null
        /// until a lookup or message supplies one.
        /// </summary>
        private string? _userId;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsService"/> class.
        /// </summary>
        /// <param name="appCenterApi">AppCenter api wrapper</param>
        /// <param name="consentService">Consent service</param>
        /// <param name="environmentInfo">Environment info</param>
        /// <param name="logRetrievalService">Log retrieval service</param>
        /// <param name="messageBus">Message bus</param>
        public AnalyticsService(
            IAppCenterApi appCenterApi,
            IConsentService consentService,
            IEnvironmentInfo environmentInfo,
            ILogRetrievalService logRetrievalService,
            IMessageBus messageBus,
            IRepository<AccountAuthorizationDetails> accountRepository)
        {
            _appCenterApi = appCenterApi;
            _environmentInfo = environmentInfo;
            _logRetrievalService = logRetrievalService;

            // The consent setup and the user id lookup run on the thread pool in parallel, and the
            // constructor blocks on both, so the service is configured before it is handed out.
            var consentTask = Task.Run(consentService.ConfigureConsentAsync);

            var userIdTask = Task.Run(async () =>
            {
                var accountDetails = await accountRepository.GetAsync(CancellationToken.None);

                // A null repository result leaves the user id unset and skips the SDK call.
                if (accountDetails is null)
                {
                    return;
                }

                _userId = accountDetails.FirstOrDefault()?.Guid;
                _appCenterApi.ChangeUserId(_userId!);
            });

            Task.WaitAll(consentTask, userIdTask);

            // Subscribing only after the startup lookup has finished means the lookup's older
            // result cannot overwrite a UserDetailsChanged id.
            messageBus.Subscribe(this);
        }

        public Task HandleAsync(UserDetailsChanged message)
        {
            // The SDK is only called when the Guid changes; a repeated message with the same Guid
            // does nothing.
            if (message.UserDetails.Guid != _userId)
            {
                _userId = message.UserDetails.Guid;
                _appCenterApi.ChangeUserId(_userId);
            }

            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public Task BeginSessionAsync() => Task.CompletedTask;

        /// <inheritdoc/>
        public Task EndSessionAsync() => Task.CompletedTask;

        /// <inheritdoc/>
        public Task RecordEvent(AnalyticsEvent analyticsEvent)
        {
            var properties = _environmentInfo.GetEnvironmentInfo();
            // Environment keys and UUID go in first, so an event parameter with the same key is
            // skipped; for example, a parameter named AppVersion never replaces the environment
            // value.
            properties.Add("UUID", _userId);

            foreach (var parameter in analyticsEvent.Parameters)
            {
                if (!properties.ContainsKey(parameter.Key))
                {
                    properties.Add(parameter);
                }
            }

            _appCenterApi.TrackEvent(analyticsEvent.EventName, properties);
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public async Task RecordExceptionAsync(Exception exception)
        {
            // The application log read starts before the synchronous event log query so both
            // proceed together. The two calls below differ only in whether the event log
            // attachment is passed.
            var applicationLogTask = _logRetrievalService.GetApplicationLogAsync();
            var eventLog = _logRetrievalService.GetEventViewerLog();

            if (eventLog is null)
            {
                _appCenterApi.TrackCrashes(
                        exception,
                        _environmentInfo.GetEnvironmentInfo(),
                        await applicationLogTask);

                return;
            }

            _appCenterApi.TrackCrashes(
                exception,
                _environmentInfo.GetEnvironmentInfo(),
                await applicationLogTask,
                eventLog);
        }
    }
}
