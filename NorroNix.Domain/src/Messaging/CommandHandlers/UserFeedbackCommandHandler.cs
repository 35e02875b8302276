/*
 * Handles feedback commands. It sends feedback through IUserFeedbackService and reports the
 * outcome on the bus. It stores each consent flag through ICustomDataService and publishes both
 * stored flags on request.
 */
using Microsoft.Extensions.Logging;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging.Commands.Feedback;
using NorroNix.Domain.Messaging.Messages.UserFeedback;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;

namespace NorroNix.Domain.Messaging.CommandHandlers;

/// <summary>
/// Sends the user's feedback and keeps the two feedback consents.
/// </summary>
internal class UserFeedbackCommandHandler :
    ICommandHandler<SendFeedbackCommand>,
    ICommandHandler<SetFeedbackContactConsentCommand>,
    ICommandHandler<SetProductResearchConsentGivenCommand>,
    ICommandHandler<GetFeedbackConsentsCommand>
{
    private readonly ICustomDataService _customDataService;
    private readonly ILogger<UserFeedbackCommandHandler> _logger;
    private readonly IMessageBus _messageBus;
    private readonly IUserFeedbackService _userFeedbackService;

    public UserFeedbackCommandHandler(ICustomDataService customDataService, ILogger<UserFeedbackCommandHandler> logger,
        IMessageBus messageBus, IUserFeedbackService userFeedbackService)
    {
        _customDataService = customDataService;
        _logger = logger;
        _messageBus = messageBus;
        _userFeedbackService = userFeedbackService;
    }

    public async Task HandleAsync(SendFeedbackCommand message)
    {
        // Stays false when the service throws, so both a thrown error and a false result end in
        // FailedToSendFeedbackMessage.
        var isSent = false;

        try
        {
            isSent = await _userFeedbackService.SendFeedbackAsync(message.UserFeedbackRequest);
        }
        catch (Exception exception)
        {
            // Logged and not rethrown, so the caller learns of the failure only through the
            // published message.
            _logger.LogError(exception, "Failed to send feedback.");
        }

        // Exactly one outcome message is published per command.
        if (isSent)
        {
            await _messageBus.PublishAsync(new FeedbackSentSuccessfullyMessage());
            return;
        }

        await _messageBus.PublishAsync(new FailedToSendFeedbackMessage());
    }

    public async Task HandleAsync(SetFeedbackContactConsentCommand message)
    {
        // Each consent is stored under its own name, so setting one leaves the other as it was.
        await _customDataService.SaveAsync(CustomDataName.IsFeedbackContactConsentGiven, message.IsFeedbackContactConsentGiven);
    }

    public async Task HandleAsync(SetProductResearchConsentGivenCommand message)
    {
        await _customDataService.SaveAsync(CustomDataName.IsProductResearchConsentGiven, message.IsProductResearchConsentGiven);
    }

    public async Task HandleAsync(GetFeedbackConsentsCommand message)
    {
        // The message receives contact consent first and product research consent second.
        await _messageBus.PublishAsync(new FeedbackConsentsGivenStatusMessage(
            await _customDataService.GetAsync<bool>(CustomDataName.IsFeedbackContactConsentGiven),
            await _customDataService.GetAsync<bool>(CustomDataName.IsProductResearchConsentGiven)));
    }
}
