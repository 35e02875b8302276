/*
 * Runs the tracker-shield commands by calling a shield service, a tracker checker and the settings
 * service, then reports results on the message bus. The tracker and setting handlers are async and
 * publish only after their service call returns. Start and stop of the checker are synchronous and
 * return completed tasks. Fetching session trackers and starting the checker both require the
 * stored protocol not to be IKEv2, and starting also needs the shield-enabled setting. Apart from
 * its injected dependencies, the handler keeps no state between calls.
 */
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;

namespace NorroNix.Domain.Messaging.CommandHandlers;

public class AtlasShieldCommandHandler : ICommandHandler<GetTrackersCommand>
    , ICommandHandler<ClearTrackersCommand>
    , ICommandHandler<StartAtlasShieldCheckerCommand>
    , ICommandHandler<StopAtlasShieldCheckerCommand>
    , ICommandHandler<ChangeAtlasShieldBlockingSettingCommand>
    , ICommandHandler<ChangeAtlasShieldEnabledSettingCommand>
{
    private readonly IAtlasShieldService _atlasShieldService;
    private readonly IAtlasShieldTrackerChecker _atlasShieldTrackerChecker;
    private readonly IMessageBus _messageBus;
    private readonly ISettingsService _settingsService;
    /// <summary>
    /// Used only by the tracker query, to decide whether a live session can be asked for its
    /// trackers.
    /// </summary>
    private readonly IVpnConnectionManager _vpnConnectionManager;

    public AtlasShieldCommandHandler(IMessageBus messageBus, IAtlasShieldService atlasShieldService,
        ISettingsService settingsService, IAtlasShieldTrackerChecker atlasShieldTrackerChecker,
        IVpnConnectionManager vpnConnectionManager)
    {
        _messageBus = messageBus;
        _atlasShieldService = atlasShieldService;
        _settingsService = settingsService;
        _atlasShieldTrackerChecker = atlasShieldTrackerChecker;
        _vpnConnectionManager = vpnConnectionManager;
    }

    /// <summary>
    /// Session trackers are queried only over an active non-IKEv2 connection; the stored trackers
    /// are read in every case.
    /// </summary>
    public async Task HandleAsync(GetTrackersCommand message)
    {
        if (_vpnConnectionManager.CheckForActiveConnection()
            && _settingsService.VpnProtocolType != VpnProtocolTypeEnum.IKEv2)
        {
            var currentSessionTrackers = await _atlasShieldService.GetTrackersAsync();
            // A session with no new trackers publishes no session message, but the stored
            // trackers below still go out.
            if (currentSessionTrackers is { Count: > 0 })
            {
                await _messageBus.PublishAsync(new CurrentSessionTrackersReceivedMessage(currentSessionTrackers));
            }
        }

        // This read comes after the session step, so when both messages go out, the session
        // message is published first.
        var storedTrackers = await _atlasShieldService.GetStoredTrackers();
        // Null and empty results are treated alike: nothing is published, so subscribers get no
        // message rather than an empty list.
        if (storedTrackers is null || storedTrackers.Count == 0)
        {
            return;
        }

        await _messageBus.PublishAsync(new TrackersReceivedMessage(storedTrackers));
    }

    public async Task HandleAsync(ClearTrackersCommand message)
    {
        // Data is cleared before the message is published. If ClearDataAsync throws, no cleared
        // message is sent.
        await _atlasShieldService.ClearDataAsync();

        await _messageBus.PublishAsync(new TrackersClearedMessage());
    }

    public Task HandleAsync(StartAtlasShieldCheckerCommand message)
    {
        // The gate reads the current settings on each call. A start request made while the shield
        // is disabled or IKEv2 is selected is dropped and must be sent again after the settings
        // change.
        if (!IsAtlasShieldCheckingAvailable())
        {
            return Task.CompletedTask;
        }

        _atlasShieldTrackerChecker.StartChecking();
        return Task.CompletedTask;
    }

    public Task HandleAsync(StopAtlasShieldCheckerCommand message)
    {
        // Stop has no gate, so a checker started before the shield was disabled or the protocol
        // switched to IKEv2 is still stopped.
        _atlasShieldTrackerChecker.StopChecking();
        return Task.CompletedTask;
    }

    public async Task HandleAsync(ChangeAtlasShieldBlockingSettingCommand message)
    {
        // An unchanged value is skipped. For example, sending true while blocking is already true
        // writes nothing and publishes nothing.
        if (_settingsService.IsAtlasShieldBlockingEnabled == message.IsBlockingEnabled)
        {
            return;
        }

        // The setting is written before the message is published, so a failed write sends no
        // change message.
        await _settingsService.SetIsAtlasShieldBlockingEnabled(message.IsBlockingEnabled);
        await _messageBus.PublishAsync(new AtlasShieldBlockingSettingChangedMessage(message.IsBlockingEnabled));
    }

    public async Task HandleAsync(ChangeAtlasShieldEnabledSettingCommand message)
    {
        // Unlike the blocking handler, this one does no equality check, so an unchanged value is
        // still written and still announced.
        await _settingsService.SetIsAtlasShieldEnabled(message.IsShieldEnabled);
        // This handler neither starts nor stops the checker. The new value affects checking only
        // when a later start command reads it.
        await _messageBus.PublishAsync(new AtlasShieldEnabledSettingChangedMessage(message.IsShieldEnabled));
    }

    private bool IsAtlasShieldCheckingAvailable()
    {
        // Both settings are read fresh on each call. For example, shield enabled with IKEv2
        // selected yields false.
        return _settingsService.VpnProtocolType != VpnProtocolTypeEnum.IKEv2
               && _settingsService.IsAtlasShieldEnabled;
    }
}
