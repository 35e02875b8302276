/*
 * Turns App Center collection on or off to match the stored analytics consent, both when asked
 * directly and whenever an AnalyticsConsentChanged message arrives. It subscribes itself to the
 * message bus when constructed, so it reacts to consent changes from the moment the singleton is
 * first resolved.
 */
using NorroNix.Analytics.AppCenter.Services.Contracts;
using NorroNix.Analytics.AppCenter.Wrappers;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using System.Threading.Tasks;

namespace NorroNix.Analytics.AppCenter.Services
{
    internal class ConsentService : IConsentService, IMessageHandler<AnalyticsConsentChanged>
    {
        private readonly IAppCenterApi _appCenterApi;
        private readonly IConsentSettingsService _consentSettingsService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsentService"/> class.
        /// </summary>
        /// <param name="consentSettingsService">Consent settings service</param>
        /// <param name="appCenterApi">Analytics wrapper</param>
        /// <param name="messageBus">Message bus</param>
        public ConsentService(
          IConsentSettingsService consentSettingsService,
          IAppCenterApi appCenterApi,
          IMessageBus messageBus)
        {
            _consentSettingsService = consentSettingsService;
            _appCenterApi = appCenterApi;
            messageBus.Subscribe(this);
        }

        /// <inheritdoc/>
        public async Task ConfigureConsentAsync()
        {
            var consentGiven = await _consentSettingsService.GetAnalyticsConsentGivenAsync();
            // Analytics and Crashes are enabled or disabled together from the one stored flag.
            await _appCenterApi.SetEnableAsync(consentGiven);
        }

        /// <summary>
        /// Each change rereads the stored setting instead of using the message contents.
        /// </summary>
        public Task HandleAsync(AnalyticsConsentChanged message) =>
            ConfigureConsentAsync();
    }
}
