/*
 * Handles user-action commands. Each handler reads or sets one-time flags through
 * IOneTimeActionService, saves values through ICustomDataService, and publishes the resulting
 * message on the bus. FirstTimeActionCommand records installation data and decides whether the
 * connect hint shows. FirstConnectionActionCommand then marks the hint as done, so later
 * first-time checks hide it.
 */
using NorroNix.Domain.Constants;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Messaging.Messages.UserFeedback;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;

namespace NorroNix.Domain.Messaging.CommandHandlers;

/// <summary>
/// Keeps the first-run and one-time records behind the user's actions and tells the UI what to
/// show next.
/// </summary>
internal class UserActionCommandHandler :
    ICommandHandler<FirstTimeActionCommand>,
    ICommandHandler<FirstConnectionActionCommand>,
    ICommandHandler<UnlockPrivacyProDialogActionCommand>,
    ICommandHandler<DataBreachInfoAction>,
    ICommandHandler<ToggleFeedbackLabelCommand>,
    ICommandHandler<QuitApplicationCommand>,
    ICommandHandler<RememberDialogShownUserChoiceCommand>
{
    private readonly IBrowserService _browserService;
    private readonly IConnectionCounterService _connectionCounterService;
    private readonly ICustomDataService _customDataService;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IMessageBus _messageBus;
    private readonly IOneTimeActionService _oneTimeActionService;
    private readonly IVpnConnectionManager _vpnConnectionManager;

    public UserActionCommandHandler(IBrowserService browserService, IConnectionCounterService connectionCounterService,
        ICustomDataService customDataService, IDateTimeProvider dateTimeProvider, IMessageBus messageBus,
        IOneTimeActionService oneTimeActionService, IVpnConnectionManager vpnConnectionManager)
    {
        _browserService = browserService;
        _connectionCounterService = connectionCounterService;
        _customDataService = customDataService;
        _dateTimeProvider = dateTimeProvider;
        _messageBus = messageBus;
        _oneTimeActionService = oneTimeActionService;
        _vpnConnectionManager = vpnConnectionManager;
    }

    /// <summary>
    /// On the first run the installation gets its id and date. The "press to connect" hint shows
    /// until the first connection.
    /// </summary>
    public async Task HandleAsync(FirstTimeActionCommand message)
    {
        // The flag is set only after both saves, so if a save fails, the next run generates a new
        // id and date.
        if (!await _oneTimeActionService.GetIsActionCompletedAsync(ActionNames.InstallationId))
        {
            await _customDataService.SaveAsync(CustomDataName.InstallationId, Guid.NewGuid().ToString());
            await _customDataService.SaveAsync(CustomDataName.InstallationDate, _dateTimeProvider.Now());
            await _oneTimeActionService.SetActionCompletedAsync(ActionNames.InstallationId);
        }

        // Read after the installation step. On a fresh installation PressToConnect is unset, so
        // ShowMessage is true.
        await _messageBus.PublishAsync(new FirstConnectMessage
        {
            ShowMessage = !await _oneTimeActionService.GetIsActionCompletedAsync(ActionNames.PressToConnect)
        });
    }

    public async Task HandleAsync(FirstConnectionActionCommand message)
    {
        // The flag is set only once; on later connections the check skips it.
        if (!await _oneTimeActionService.GetIsActionCompletedAsync(ActionNames.PressToConnect))
        {
            await _oneTimeActionService.SetActionCompletedAsync(ActionNames.PressToConnect);
        }

        // Runs on every call, so the counter counts all connections, not only the first.
        await _connectionCounterService.IncrementConnectionsCountAsync();
        await _messageBus.PublishAsync(new FirstConnectMessage { ShowMessage = false });
    }

    /// <summary>
    /// Shown once per user; signing out clears the flag.
    /// </summary>
    public async Task HandleAsync(UnlockPrivacyProDialogActionCommand message)
    {
        // Returns without publishing once the flag is set, so the dialog can appear at most once
        // while the flag remains.
        if (await _oneTimeActionService.GetIsActionCompletedAsync(ActionNames.UnlockPrivacyProServersDialogShown))
        {
            return;
        }

        // The flag is set before the dialog is published, so the dialog counts as shown whatever
        // the user does with it, and even if publishing fails.
        await _oneTimeActionService.SetActionCompletedAsync(ActionNames.UnlockPrivacyProServersDialogShown);
        // Only the primary button has a callback. It wraps the synchronous OpenBrowser call in
        // Task.Run to give the callback its Task.
        await _messageBus.PublishAsync(new ShowConfirmationDialog
        {
            DialogTitle = Resources.Properties.Resources.UnlockPrivacyProServers,
            Description = Resources.Properties.Resources.UnlockPrivacyProServersDescription,
            ConfirmationButtonContent = Resources.Properties.Resources.AccessPrivacyProServers,
            CancelButtonContent = Resources.Properties.Resources.NoThanks,
            DialogImage = ConfirmationDialogImage.PrivacyPro,
            PrimaryButtonCallback = () => Task.Run(() => _browserService.OpenBrowser(Urls.UnlockPrivacyProServerUrl))
        });
    }

    public async Task HandleAsync(DataBreachInfoAction message)
    {
        // Only records the flag; nothing is published.
        await _oneTimeActionService.SetActionCompletedAsync(ActionNames.DataBreachInfoShown);
    }

    /// <summary>
    /// Once the user has closed the label or opened the feedback page, it is not shown again.
    /// </summary>
    public async Task HandleAsync(ToggleFeedbackLabelCommand message)
    {
        // Example: ShowLabel false sets FeedbackEntered and publishes false. ShowLabel true
        // publishes true only while FeedbackEntered has never been set.
        if (!message.ShowLabel)
        {
            await _oneTimeActionService.SetActionCompletedAsync(ActionNames.FeedbackEntered);
        }

        // The && short-circuits, so the flag is read only when ShowLabel is true.
        var showLabel = message.ShowLabel && !await _oneTimeActionService.GetIsActionCompletedAsync(ActionNames.FeedbackEntered);
        await _messageBus.PublishAsync(new FeedbackEnteredMessage(showLabel));
    }

    public async Task HandleAsync(QuitApplicationCommand message)
    {
        // Whether a VPN connection is active is checked synchronously at the moment of quitting
        // and sent with the message.
        await _messageBus.PublishAsync(new QuitAppMessage { IsVpnConnected = _vpnConnectionManager.CheckForActiveConnection() });
    }

    public async Task HandleAsync(RememberDialogShownUserChoiceCommand message)
    {
        // Only stores the choice; nothing is published.
        await _customDataService.SaveAsync(CustomDataName.UserChoiceRemembered, message.ChoiceToRememberType);
    }
}
