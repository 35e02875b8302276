/*
 * Serves referral statistics and the referral short link to the UI. The link is cached in custom
 * data after the first successful fetch, so later requests are answered without calling the
 * promotions service. Both handlers stay silent on failure: no message is published when the
 * service returns null.
 */
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging.Commands.Referrals;
using NorroNix.Domain.Messaging.Messages.Referrals;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;

namespace NorroNix.Domain.Messaging.CommandHandlers
{
    public class ReferralsCommandHandler :
        ICommandHandler<GetReferralStatsCommand>,
        ICommandHandler<GetReferralShortLinkCommand>
    {
        private readonly IMessageBus _messageBus;
        private readonly IPromotionsService _promotionsService;
        private readonly ICustomDataService _customDataService;

        public ReferralsCommandHandler(IMessageBus messageBus, IPromotionsService promotionsService, 
            ICustomDataService customDataService)
        {
            _messageBus = messageBus;
            _promotionsService = promotionsService;
            _customDataService = customDataService;
        }

        public async Task HandleAsync(GetReferralStatsCommand message)
        {
            // No cancellation is possible here because CancellationToken.None is passed.
            var stats = await _promotionsService.GetReferralStatsAsync(CancellationToken.None);
            
            // Null stats publish nothing, so a listener waiting for ReferralStatsSuccessMessage
            // gets no failure signal.
            if (stats != null)
            {
                await _messageBus.PublishAsync(new ReferralStatsSuccessMessage(stats));
            }
        }

        public async Task HandleAsync(GetReferralShortLinkCommand message)
        {
            var storedLink = await _customDataService.GetAsync<string>(CustomDataName.ReferralLink);
            // A stored link is returned at once. Only a null or empty stored value falls through
            // to the network fetch.
            if (!string.IsNullOrEmpty(storedLink))
            {
                await _messageBus.PublishAsync(new ReferralShortLinkSuccessMessage(storedLink));
                return;
            }
            
            var link = await _promotionsService.GetReferralLinkAsync(CancellationToken.None);

            if (link != null)
            {
                // The link is saved before it is published. If ShortLink is null or empty, it is
                // still saved and published, and the next request fetches again because the cache
                // check treats that value as missing.
                await _customDataService.SaveAsync(CustomDataName.ReferralLink, link.ShortLink);
                await _messageBus.PublishAsync(new ReferralShortLinkSuccessMessage(link.ShortLink));
            }
        }
    }
}
