/*
 * Records analytics events by checking consent, adding app, OS, install and user details, and
 * sending each event at once through IHermesAnalyticsApi. An event whose send fails is queued in
 * _hermesEvents. A one-shot timer retries the whole queue 15 minutes after the previous run ends,
 * then restarts itself. Consent and user details are cached in fields: consent is loaded at
 * construction and user details on first use, and message-bus handlers refresh both. Constructing
 * the service blocks until the consent query returns.
 */
using NorroNix.Analytics.Hermes.Dto;
using NorroNix.Analytics.Hermes.Services.Contracts;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Extensions;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Threading.Tasks;

namespace NorroNix.Analytics.Hermes.Services
{
    internal class AnalyticsService : IAnalyticsService,
        IMessageHandler<UserDetailsChanged>, IMessageHandler<AnalyticsConsentChanged>
    {
        private const string ApplicationId = "norronix.com.windows";
        /// <summary>
        /// Milliseconds, as System.Timers.Timer takes them: 900,000 ms is 15 minutes between retry
        /// runs.
        /// </summary>
        private const long TimeInterval = 900_000;

        /// <summary>
        /// Key added to each event's parameters when user details are known; its value is the
        /// user's group type name.
        /// </summary>
        private const string UserGroupType = "UserGroupType";

        private readonly IAppVersionProvider _appVersionProvider;
        private readonly IConsentSettingsService _consentSettingsService;
        private readonly ICustomDataService _customDataService;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly ISettingsService _settingsService;
        private readonly IHermesAnalyticsApi _hermesAnalyticsApi;
        private readonly IOsVersionProvider _osVersionProvider;
        private readonly System.Timers.Timer _timer;
        private readonly IUserDetailsQueryService _userDetailsQueryService;

        /// <summary>
        /// These events are recorded even without analytics consent; every other event is dropped
        /// while consent is not given.
        /// </summary>
        private readonly string[] _consentExemptEvents = new[]
        {
            "email_focus", "signin_code_focus", "login_start", "signin_start", "link_send",
            "signin_code_use", "link_resend", "code_resend", "verify_back", "code_submit",
            "app_open", "app_close"
        };

        /// <summary>
        /// Events whose immediate send failed. Copies, additions and removals lock on this list,
        /// since RecordEvent and the timer callback can run at the same time.
        /// </summary>
        private readonly IList<HermesEvent> _hermesEvents = new List<HermesEvent>();

        private bool _analyticsConsentGiven;
        private string _installId;
        private UserDetailsDto _user;

        public AnalyticsService(IHermesAnalyticsApi hermesAnalyticsApi, IAppVersionProvider appVersionProvider,
            IOsVersionProvider osVersionProvider, IDateTimeProvider dateTimeProvider, IMessageBus messageBus,
            ICustomDataService customDataService, IConsentSettingsService consentSettingsService,
            IUserDetailsQueryService userDetailsQueryService, ISettingsService settingsService)
        {
            _hermesAnalyticsApi = hermesAnalyticsApi;
            _appVersionProvider = appVersionProvider;
            _osVersionProvider = osVersionProvider;
            _dateTimeProvider = dateTimeProvider;
            _customDataService = customDataService;
            _consentSettingsService = consentSettingsService;
            _userDetailsQueryService = userDetailsQueryService;
            _settingsService = settingsService;

            // Blocks until the consent query finishes, so the flag is set before any method of the
            // service can run.
            _analyticsConsentGiven = _consentSettingsService.GetAnalyticsConsentGivenAsync().GetAwaiter().GetResult();

            messageBus.Subscribe<AnalyticsConsentChanged>(this);
            messageBus.Subscribe<UserDetailsChanged>(this);

            // With AutoReset false the timer fires once; TimerElapsed restarts it in its finally
            // block, so a slow send never overlaps the next run.
            _timer = new System.Timers.Timer(TimeInterval) { AutoReset = false };
            _timer.Elapsed += async (sender, args) => await TimerElapsed();
            _timer.Start();
        }

        public Task BeginSessionAsync()
        {
            return Task.CompletedTask;
        }

        public Task EndSessionAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Replaces the cached user when the message carries details that differ from the cached
        /// ones. A message with null UserDetails clears the cache, and CollectEventInfo reloads it
        /// on the next event.
        /// </summary>
        public Task HandleAsync(UserDetailsChanged message)
        {
            if (message != null && message.UserDetails != _user)
            {
                _user = message.UserDetails;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Ignores the message content and re-reads the stored consent flag.
        /// </summary>
        public async Task HandleAsync(AnalyticsConsentChanged message)
        {
            _analyticsConsentGiven = await _consentSettingsService.GetAnalyticsConsentGivenAsync();
        }

        /// <summary>
        /// Drops a null event, or a non-exempt event while consent is not given, without any error.
        /// Sends each accepted event on its own and queues it for the timer's batch retry only if
        /// that send fails.
        /// </summary>
        public async Task RecordEvent(AnalyticsEvent analyticsEvent)
        {
            if (analyticsEvent == null)
            {
                return;
            }

            if (!_consentExemptEvents.Contains(analyticsEvent.EventName) && !_analyticsConsentGiven)
            {
                return;
            }

            var eventInfo = await CollectEventInfo(analyticsEvent);

            if (eventInfo == null)
            {
                return;
            }

            if (!await _hermesAnalyticsApi.SendEventsAsync(new List<HermesEvent> { eventInfo }))
            {
                lock (_hermesEvents)
                {
                    _hermesEvents.Add(eventInfo);
                }
            }
        }

        public Task RecordExceptionAsync(Exception exception)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Resolves the install ID and user, then builds the event. The parameters are copied into
        /// a new dictionary, so the added group-type entry never changes the caller's event.
        /// Without user details, UserUuid is empty and no group type is added. Parameters must not
        /// already hold a UserGroupType key, since Dictionary.Add throws on a duplicate.
        /// </summary>
        private async Task<HermesEvent> CollectEventInfo(AnalyticsEvent analyticsEvent)
        {
            if (analyticsEvent == null)
            {
                return null;
            }

            var installId = await GetInstallationId();

            // Queries user details only when none are cached; a null result leaves the cache
            // empty, so the next event asks again.
            _user ??= await _userDetailsQueryService.GetUserDetailsAsync();

            var eventParams = analyticsEvent.Parameters
                .ToDictionary(pair => pair.Key, pair => pair.Value);

            if (_user is null)
            {
                return new HermesEvent
                {
                    Name = analyticsEvent.EventName,
                    AppId = ApplicationId,
                    AppVersion = _appVersionProvider.AppVersionString,
                    CountryCode = _osVersionProvider.IsoRegionName,
                    EventParams = eventParams,
                    Language = _osVersionProvider.WindowsLanguage,
                    OsType = _osVersionProvider.WindowsPlatform,
                    OsVersion = _osVersionProvider.WindowsVersion,
                    UserUuid = string.Empty,
                    InstallId = installId,
                    Timestamp = _dateTimeProvider.Timestamp(),
                    UserAgent =
                        $"norronix-windows/{_appVersionProvider.AppVersionString}/{_osVersionProvider.WindowsPlatform}/{_osVersionProvider.WindowsVersion}"
                };
            }

            // A cached user with no GUID gets one from a fresh query; if that query also yields
            // none, Guid becomes an empty string.
            if (string.IsNullOrEmpty(_user.Guid))
            {
                _user.Guid = (await _userDetailsQueryService.GetUserDetailsAsync())?.Guid ?? string.Empty;
            }

            eventParams.Add(UserGroupType, _user.GroupType.GetName());

            return new HermesEvent
            {
                Name = analyticsEvent.EventName,
                AppId = ApplicationId,
                AppVersion = _appVersionProvider.AppVersionString,
                CountryCode = _osVersionProvider.IsoRegionName,
                EventParams = eventParams,
                Language = _osVersionProvider.WindowsLanguage,
                OsType = _osVersionProvider.WindowsPlatform,
                OsVersion = _osVersionProvider.WindowsVersion,
                UserUuid = _user?.Guid,
                InstallId = installId,
                Timestamp = _dateTimeProvider.Timestamp(),
                UserAgent =
                    $"norronix-windows/{_appVersionProvider.AppVersionString}/{_osVersionProvider.WindowsPlatform}/{_osVersionProvider.WindowsVersion}"
            };
        }

        /// <summary>
        /// Returns the cached ID if there is one. Otherwise it prefers the ID stored in custom
        /// data, falls back to the Windows device ID, and caches whichever it used.
        /// </summary>
        private async Task<string> GetInstallationId()
        {
            if (!string.IsNullOrEmpty(_installId))
            {
                return _installId;
            }

            var customInstallId = await _customDataService.GetAsync<string>(CustomDataName.InstallationId);

            if (string.IsNullOrEmpty(customInstallId))
            {
                return _installId = _settingsService.GetWindowsDeviceId();
            }

            return _installId = customInstallId;
        }

        /// <summary>
        /// The finally block restarts the one-shot timer on every path, including the early return
        /// when the queue is empty.
        /// </summary>
        private async Task TimerElapsed()
        {
            try
            {
                if (_hermesEvents.Count == 0)
                {
                    return;
                }

                // The whole queue is sent as one batch; only the events of a successful batch leave
                // it, so one queued meanwhile waits for the next run.
                List<HermesEvent> batch;
                lock (_hermesEvents)
                {
                    batch = _hermesEvents.ToList();
                }

                if (await _hermesAnalyticsApi.SendEventsAsync(batch))
                {
                    lock (_hermesEvents)
                    {
                        // List.Remove compares by reference here, because HermesEvent does not
                        // override Equals.
                        batch.ForEach(sent => _hermesEvents.Remove(sent));
                    }
                }
            }
            finally
            {
                _timer.Start();
            }
        }
    }
}
