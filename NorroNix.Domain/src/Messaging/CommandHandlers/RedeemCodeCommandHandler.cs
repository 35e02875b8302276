/*
 * Redeems a promo code and publishes whether it succeeded. On success the user details cache is
 * invalidated and refetched before RedeemCodeVerified goes out.
 */
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;

namespace NorroNix.Domain.Messaging.CommandHandlers;

internal class RedeemCodeCommandHandler : ICommandHandler<UserRedeemedCode>
{
    private readonly IMessageBus _messageBus;
    private readonly IPromotionsService _promotionsService;
    private readonly IUserDetailsQueryService _userDetailsQueryService;

    public RedeemCodeCommandHandler(IMessageBus messageBus, IUserDetailsQueryService userDetailsQueryService, IPromotionsService promotionsService)
    {
        _messageBus = messageBus;
        _userDetailsQueryService = userDetailsQueryService;
        _promotionsService = promotionsService;
    }

    public async Task HandleAsync(UserRedeemedCode command)
    {
        // A false result from the promotions service, whatever the cause, produces
        // RedeemCodeVerificationFailed. No exception handling is done here.
        if (await _promotionsService.RedeemCodeAsync(command.PromoCode, CancellationToken.None))
        {
            // Invalidation comes before the forced fetch, and both are awaited before the success
            // message. The fetched details themselves are not used here.
            await _userDetailsQueryService.InvalidateCache();
            await _userDetailsQueryService.ForceGetUserDetailsAsync(CancellationToken.None);
            await _messageBus.PublishAsync(new RedeemCodeVerified());
        }
        else
        {
            await _messageBus.PublishAsync(new RedeemCodeVerificationFailed());
        }
    }
}
