/*
 * Turns four breach-related commands into calls on the breaches service, then reports each outcome
 * by publishing a message on the bus. Each of the three write commands publishes either a success
 * or a failure message, chosen by the result's IsSuccess flag. The read command publishes only
 * when it gets a non-null result.
 */
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;

namespace NorroNix.Domain.Messaging.CommandHandlers
{
    /// <summary>
    /// One instance serves all four command types, so every HandleAsync overload shares the same
    /// service and bus.
    /// </summary>
    public class BreachesCommandHandler : ICommandHandler<UserAddedBreachEmail>, ICommandHandler<ResolveBreach>, ICommandHandler<RemoveEmail>, ICommandHandler<GetBreachesCommand>
    {
        private readonly IBreachesService             _breachesService;
        private readonly IMessageBus                  _messageBus;

        public BreachesCommandHandler(IBreachesService breachesService, IMessageBus messageBus)
        {
            _breachesService                    = breachesService;
            _messageBus                         = messageBus;
        }

        public async Task HandleAsync(UserAddedBreachEmail message)
        {
            if ((await _breachesService.SetEmailAsync(message.Email)).IsSuccess)
                await _messageBus.PublishAsync(new BreachEmailAdded());
            else
                await _messageBus.PublishAsync(new FailedToAddBreachEmail());
        }

        public async Task HandleAsync(ResolveBreach message)
        {
            if ((await _breachesService.ResolveBreachAsync(message.Id)).IsSuccess)
                await _messageBus.PublishAsync(new BreachResolved());
            else
                await _messageBus.PublishAsync(new FailedToResolveBreach());
        }

        public async Task HandleAsync(RemoveEmail message)
        {
            if ((await _breachesService.DeleteEmailAsync(message.EmailId)).IsSuccess)
                await _messageBus.PublishAsync(new EmailRemovedMessage());
            else
                await _messageBus.PublishAsync(new FailedToRemoveEmail());
        }

        public async Task HandleAsync(GetBreachesCommand message)
        {
            var breaches = await _breachesService.GetBreachesAsync();

            // A null result publishes nothing, so listeners get no failure message for this
            // command, unlike the other three.
            if (breaches != null)
                await _messageBus.PublishAsync(new GetBreachesSuccessMessage(breaches));
        }
    }
}
