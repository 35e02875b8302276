/*
 * Fetches premium offers on request and publishes exactly one result message: the offers on
 * success, or a failure message when the service returns null.
 */
using System.Threading.Tasks;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;

namespace NorroNix.Domain.Messaging.CommandHandlers;

public class OffersCommandHandler : ICommandHandler<GetPremiumOffersCommand>
{
    private readonly IMessageBus _messageBus;
    private readonly IPremiumOffersService _premiumOffersService;

    public OffersCommandHandler(IMessageBus messageBus, IPremiumOffersService premiumOffersService)
    {
        _messageBus = messageBus;
        _premiumOffersService = premiumOffersService;
    }

    public async Task HandleAsync(GetPremiumOffersCommand message)
    {
        var offers = await _premiumOffersService.GetOffersAsync();

        // Only null counts as failure here. Any non-null result, even an empty one, is published
        // as success.
        if (offers == null)
        {
            await _messageBus.PublishAsync(new FailedToGetPremiumOffersMessage());
            return;
        }
        
        await _messageBus.PublishAsync(new GetPremiumOffersSuccessMessage(offers));
    }
}
