/*
 * Tests persistence of state written through the domain services: a first app writes to a data
 * folder, is disposed, and a new app created on the same folder must read the same values back.
 * Settings, remembered choices, first-run data, the connection count, one-time actions and
 * previous servers are covered this way. Other tests drive bus commands and check the published
 * messages. The last test covers the bus itself: a command with no handler throws, and a handler
 * may unsubscribe while it is handling a message.
 */
using NorroNix.Domain.Constants;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Commands.Feedback;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Messaging.Messages.UserFeedback;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;

namespace NorroNix.Tests;

public class DomainPersistenceTests
{
    [Fact]
    public async Task Settings_are_read_back_by_a_new_settings_service()
    {
        var folder = TestApp.NewDataFolder();
        // The first provider is disposed at the end of this block, before the second one opens the
        // same folder.
        using (var app = TestApp.Create(dataFolder: folder))
        {
            var settings = app.Get<ISettingsService>();
            await settings.SetIsKillSwitchEnabled(true);
            await settings.SetVpnProtocolType(VpnProtocolTypeEnum.IKEv2);
            await settings.SetLanguage(Languages.German);
            await settings.SetApplicationAppearance(AppAppearance.DarkMode);
            await settings.SetApiResolutionType(ApiResolutionType.Manual);
            await settings.SetApiResolutionHostname("example.test");
        }

        using var restarted = TestApp.Create(dataFolder: folder);
        var read = restarted.Get<ISettingsService>();
        Assert.True(read.IsKillSwitchEnabled);
        Assert.Equal(VpnProtocolTypeEnum.IKEv2, read.VpnProtocolType);
        Assert.Equal(Languages.German, read.Language);
        // The DarkMode appearance is read back through IsDarkModeEnabled.
        Assert.True(read.IsDarkModeEnabled());
        Assert.Equal(ApiResolutionType.Manual, read.ApiResolutionType);
        Assert.Equal("example.test", read.ApiResolutionHostname);
    }

    [Fact]
    public async Task Remembered_dialog_choice_is_stored_where_the_connection_handler_reads_it()
    {
        using var app = TestApp.Create();

        // The command stores the choice under CustomDataName.UserChoiceRemembered, which is the
        // key the assertion reads.
        await app.Bus().HandleAsync(new RememberDialogShownUserChoiceCommand(ChoiceToRememberType.NonRfcIpRangeDetected));

        Assert.Equal(ChoiceToRememberType.NonRfcIpRangeDetected,
            await app.Get<ICustomDataService>().GetAsync<ChoiceToRememberType>(CustomDataName.UserChoiceRemembered));
    }

    [Fact]
    public async Task Feedback_label_shows_after_a_disconnect_until_the_user_closes_it()
    {
        using var app = TestApp.Create();
        var entered = app.Record<FeedbackEnteredMessage>();

        await app.Bus().HandleAsync(new ToggleFeedbackLabelCommand(true));
        await app.Bus().HandleAsync(new ToggleFeedbackLabelCommand(false));
        await app.Bus().HandleAsync(new ToggleFeedbackLabelCommand(true));

        // Once the label has been closed with false, a later true still publishes false: the
        // sequence true, false, true yields true, false, false.
        Assert.Equal(new[] { true, false, false }, entered.Messages.Select(m => m.ShowFeedbackTooltip));
    }

    [Fact]
    public async Task Quit_reports_whether_the_vpn_is_up()
    {
        using var app = TestApp.Create();
        var quit = app.Record<QuitAppMessage>();

        await app.Bus().HandleAsync(new QuitApplicationCommand());

        // This app never connected, so quitting reports no active VPN.
        Assert.False((await quit.First()).IsVpnConnected);
    }

    [Fact]
    public async Task First_run_records_the_installation_and_the_hint_stays_until_the_first_connection()
    {
        var folder = TestApp.NewDataFolder();
        using var app = TestApp.Create(dataFolder: folder);
        var hint = app.Record<FirstConnectMessage>();

        // On a first run this publishes the hint as shown and stores an installation id, which is
        // read right after.
        await app.Bus().HandleAsync(new FirstTimeActionCommand());
        var installationId = await app.Get<ICustomDataService>().GetAsync<string>(CustomDataName.InstallationId);
        // The first connection hides the hint and is counted, so the restarted app reads a count
        // of 1.
        await app.Bus().HandleAsync(new FirstConnectionActionCommand());

        using var restarted = TestApp.Create(dataFolder: folder);
        var restartedHint = restarted.Record<FirstConnectMessage>();
        // On the same folder, the first-run command now publishes the hint as hidden and keeps the
        // stored id.
        await restarted.Bus().HandleAsync(new FirstTimeActionCommand());

        Assert.Equal(new[] { true, false }, hint.Messages.Select(m => m.ShowMessage));
        Assert.False((await restartedHint.First()).ShowMessage);
        Assert.Equal(installationId, await restarted.Get<ICustomDataService>().GetAsync<string>(CustomDataName.InstallationId));
        Assert.Equal(1, await restarted.Get<IConnectionCounterService>().GetConnectionsCountAsync());
    }

    [Fact]
    public async Task Feedback_consents_are_set_and_read_back()
    {
        using var app = TestApp.Create();
        var consents = app.Record<FeedbackConsentsGivenStatusMessage>();

        await app.Bus().HandleAsync(new SetFeedbackContactConsentCommand(true));
        await app.Bus().HandleAsync(new SetProductResearchConsentGivenCommand(false));
        // The consents set by the two commands above are read back into a single status message.
        await app.Bus().HandleAsync(new GetFeedbackConsentsCommand());

        var status = await consents.First();
        Assert.True(status.IsFeedbackContactConsentGiven);
        Assert.False(status.IsProductResearchConsentGiven);
    }

    [Fact]
    public async Task One_time_actions_and_previous_connections_survive_a_new_service_instance()
    {
        var folder = TestApp.NewDataFolder();
        using (var app = TestApp.Create(dataFolder: folder))
        {
            // A new data folder has no last server yet.
            Assert.Null(await app.Get<IPreviousConnectionsService>().GetLastConnectedServerAsync());
            await app.Get<IOneTimeActionService>().SetActionCompletedAsync(ActionNames.DataBreachInfoShown);
            // Servers 1 to 4 are stored in that order, so 4 is the most recent.
            foreach (var id in new[] { 1, 2, 3, 4 })
            {
                await app.Get<IPreviousConnectionsService>().UpdatePreviousServersAsync(
                    new Server { Id = id, Name = $"Server {id}", Type = GroupType.Free });
            }
        }

        using var restarted = TestApp.Create(dataFolder: folder);
        var previous = restarted.Get<IPreviousConnectionsService>();
        Assert.True(await restarted.Get<IOneTimeActionService>().GetIsActionCompletedAsync(ActionNames.DataBreachInfoShown));
        Assert.Equal(4, (await previous.GetLastConnectedServerAsync())!.Id);
        // Previous servers come newest first and keep three entries: after 1, 2, 3, 4 the list is
        // 4, 3, 2 and 1 has been dropped.
        Assert.Equal(new[] { 4, 3, 2 }, (await previous.GetPreviousServersAsync()).Select(s => s.Id));
    }

    [Fact]
    public async Task Bus_fails_a_command_without_handler_and_publishes_to_every_subscriber()
    {
        using var app = TestApp.Create();
        var bus = app.Bus();
        // Subscribed directly, so it is the handler that removes itself from the bus.
        var first = new Unsubscriber(bus);
        bus.Subscribe(first);
        var second = app.Record<FeedbackSentSuccessfullyMessage>();

        // The exception message must name the command type that had no handler.
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => bus.HandleAsync(new UnhandledCommand()));
        await bus.PublishAsync(new FeedbackSentSuccessfullyMessage());
        await bus.PublishAsync(new FeedbackSentSuccessfullyMessage());

        Assert.Contains(nameof(UnhandledCommand), error.Message);
        // The first subscriber got only the first message because it unsubscribed while handling
        // it; the recorder got both.
        Assert.Equal(1, first.Received);
        Assert.Equal(2, second.Messages.Count);
    }

    /// <summary>
    /// No handler is registered for this command type.
    /// </summary>
    private class UnhandledCommand : Domain.Messaging.Base.ICommand
    {
    }

    /// <summary>
    /// Unsubscribes itself on the first message it gets.
    /// </summary>
    private class Unsubscriber(IMessageBus bus) : IMessageHandler<FeedbackSentSuccessfullyMessage>
    {
        /// <summary>
        /// Counts the calls; the test expects 1 after two publishes.
        /// </summary>
        public int Received { get; private set; }

        public Task HandleAsync(FeedbackSentSuccessfullyMessage message)
        {
            Received++;
            bus.Unsubscribe(this);
            return Task.CompletedTask;
        }
    }
}
