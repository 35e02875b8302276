/*
 * Fetches the remote configuration and turns it into bus traffic. A usage restriction sends
 * ApplicationUsageRestrictedCommand and ends the run. Otherwise up to three independent messages
 * follow: one for a data cap, one for an unsupported app version and one for an active
 * notification period. User details are read only after the restriction check, because only the
 * data cap test uses them. A null configuration ends the run with nothing sent.
 */
namespace NorroNix.Domain.Messaging.CommandHandlers
{
    using NorroNix.Domain.Dto;
    using NorroNix.Domain.Dto.RemoteConfig;
    using NorroNix.Domain.Enums;
    using NorroNix.Domain.Messaging.Commands;
    using NorroNix.Domain.Messaging.Messages;
    using NorroNix.Domain.Messaging.Messages.DataCap;
    using NorroNix.Domain.Services;
    using System.Threading;
    using System.Threading.Tasks;

    public class RemoteConfigCommandHandler : ICommandHandler<GetRemoteConfigurationCommand>
    {
        private readonly IMessageBus _messageBus;
        private readonly IRemoteConfigurationService _remoteConfigurationService;
        private readonly IUserDetailsQueryService _userDetailsQueryService;
        private readonly IVersionCompareService _versionCompareService;

        public RemoteConfigCommandHandler(
            IRemoteConfigurationService remoteConfigurationService,
            IVersionCompareService versionCompareService,
            IMessageBus messageBus,
            IUserDetailsQueryService userDetailsQueryService)
        {
            _remoteConfigurationService = remoteConfigurationService;
            _versionCompareService = versionCompareService;
            _messageBus = messageBus;
            _userDetailsQueryService = userDetailsQueryService;
        }

        public async Task HandleAsync(GetRemoteConfigurationCommand message)
        {
            RemoteConfig? config = await _remoteConfigurationService.GetConfigurationAsync(true);

            if (config == null)
            {
                return;
            }

            // A null Notifications block counts as no restriction. When restricted, the command
            // goes through HandleAsync, which the account handler below answers by disconnecting
            // the VPN and deleting authorization details, and all later checks are skipped.
            if (config.Notifications?.RestrictToUseApp ?? false)
            {
                await _messageBus.HandleAsync(new ApplicationUsageRestrictedCommand());
                return;
            }

            UserDetailsDto? userDetails = await _userDetailsQueryService.GetUserDetailsAsync(CancellationToken.None);

            // Only free-group users with a nonzero limit get the cap: UsageLimitMb 500 for a free
            // user publishes DataCapLimitMessage(500), while a limit of 0, any other group or
            // missing user details publishes nothing.
            if (config.DataCapInfo != null && userDetails != null && config.DataCapInfo.UsageLimitMb != 0 && userDetails.GroupType == UserGroupType.Free)
            {
                await _messageBus.PublishAsync(new DataCapLimitMessage(config.DataCapInfo.UsageLimitMb));
            }

            if (!_versionCompareService.IsCurrentVersionSupported(config.MinimumSupportedVersion))
            {
                await _messageBus.PublishAsync(new VersionUnsupportedMessage(config.MinimumSupportedVersion));
            }

            // The flag passed on is true whenever this branch runs.
            if (config.Notifications?.IsNotificationPeriodStarted ?? false)
            {
                await _messageBus.PublishAsync(new ShowRemoteConfigInfoMessage(config.Notifications.IsNotificationPeriodStarted));
            }
        }
    }
}
