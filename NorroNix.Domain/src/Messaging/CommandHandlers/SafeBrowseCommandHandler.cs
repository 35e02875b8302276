/*
 * Handles the four safe-browse commands. Getting trackers reads them from the safe-browse service
 * and publishes a received message only when the list is non-empty. Clearing wipes the data and
 * then announces it. Starting the tracker checker is allowed only when the VPN protocol is not
 * IKEv2 and the shield setting is on, while stopping always goes through.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;

namespace NorroNix.Domain.Messaging.CommandHandlers;

public class SafeBrowseCommandHandler : ICommandHandler<GetTrackersCommand>,
                                        ICommandHandler<ClearTrackersCommand>,
                                        ICommandHandler<StartSafeBrowseCheckerCommand>,
                                        ICommandHandler<StopSafeBrowseCheckerCommand>
{
    private readonly IMessageBus _messageBus;
    private readonly ISafeBrowseService _safeBrowseService;
    private readonly ISafeBrowseTrackerChecker _safeBrowseTrackerChecker;
    private readonly ISettingsService _settingsService;

    public SafeBrowseCommandHandler(
        IMessageBus messageBus,
        ISafeBrowseService safeBrowseService,
        ISettingsService settingsService,
        ISafeBrowseTrackerChecker safeBrowseTrackerChecker
    )
    {
        _messageBus = messageBus;
        _safeBrowseService = safeBrowseService;
        _settingsService = settingsService;
        _safeBrowseTrackerChecker = safeBrowseTrackerChecker;
    }

    public async Task HandleAsync(GetTrackersCommand message)
    {
        IList<Trackers> trackers = await _safeBrowseService.GetTrackersAsync();

        // A null or empty result publishes nothing, so listeners get no received message rather
        // than an empty list.
        if (trackers == null || trackers.Count == 0)
        {
            return;
        }

        await _messageBus.PublishAsync(new TrackersReceivedMessage(trackers));
    }

    public async Task HandleAsync(ClearTrackersCommand message)
    {
        await _safeBrowseService.ClearSafeBrowseDataAsync();
        // This is published only after the clear completes, so if clearing throws, no cleared
        // message goes out.
        await _messageBus.PublishAsync(new TrackersClearedMessage());
    }

    public Task HandleAsync(StartSafeBrowseCheckerCommand message)
    {
        // When checking is unavailable the command still completes normally, and any checker state
        // is left as it was.
        if (!IsSafeBrowseCheckingAvailable())
        {
            return Task.CompletedTask;
        }

        _safeBrowseTrackerChecker.StartChecking();

        return Task.CompletedTask;
    }

    public Task HandleAsync(StopSafeBrowseCheckerCommand message)
    {
        // Stop has no gate, so a checker started before safe browsing was turned off or the
        // protocol switched to IKEv2 is still stopped.
        _safeBrowseTrackerChecker.StopChecking();

        return Task.CompletedTask;
    }

    private bool IsSafeBrowseCheckingAvailable()
    {
        // Both conditions must hold: for example, with the shield enabled but IKEv2 selected,
        // checking stays off.
        return _settingsService.VpnProtocolType != VpnProtocolTypeEnum.IKEv2 && _settingsService.IsAtlasShieldEnabled;
    }
}
