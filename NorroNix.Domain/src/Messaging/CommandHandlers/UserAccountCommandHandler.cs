/*
 * Runs account commands and reports each outcome on the message bus. The sign-in paths (email link
 * request, JWT upgrade, code verification) turn a service Result into success or failure messages.
 * Sign-out, session expiry and usage restriction tear down local state in a fixed order, then
 * announce the end state with a published message. VPN disconnection and tracker clearing are sent
 * as commands through the bus, and stored data is deleted through the services. Both paths that
 * publish UserSignedOut share the same steps, except that session expiry does not call LogOutUser.
 */
namespace NorroNix.Domain.Messaging.CommandHandlers
{
    using NorroNix.Domain.Dto;
    using NorroNix.Domain.Enums;
    using NorroNix.Domain.Messaging.Commands;
    using NorroNix.Domain.Messaging.Messages;
    using NorroNix.Domain.Persistence;
    using NorroNix.Domain.Services;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    internal class UserAccountCommandHandler : ICommandHandler<SendLinkingEmail>, ICommandHandler<SignOutUser>, ICommandHandler<UpgradeJwt>, ICommandHandler<VerifyCodeCommand>, ICommandHandler<SendProtectMyDevicesLinkCommand>, ICommandHandler<UserSessionExpiredCommand>, ICommandHandler<ApplicationUsageRestrictedCommand>
    {
        private readonly IAuthorizationService _authorizationService;
        private readonly ICustomDataService _customDataService;
        private readonly IDeviceProtectionService _deviceProtectionService;
        private readonly ILogger<UserAccountCommandHandler> _logger;
        private readonly ILogInService _logInService;
        private readonly IMessageBus _messageBus;
        private readonly IOneTimeActionService _oneTimeActionService;
        private readonly IUserDetailsQueryService _userDetailsQueryService;

        public UserAccountCommandHandler(
            ILogger<UserAccountCommandHandler> logger,
            ILogInService logInService,
            IAuthorizationService authorizationService,
            IUserDetailsQueryService userDetailsQueryService,
            IMessageBus messageBus,
            IDeviceProtectionService deviceProtectionService,
            ICustomDataService customDataService,
            IOneTimeActionService oneTimeActionService)
        {
            _logger = logger;
            _logInService = logInService;
            _authorizationService = authorizationService;
            _userDetailsQueryService = userDetailsQueryService;
            _messageBus = messageBus;
            _deviceProtectionService = deviceProtectionService;
            _customDataService = customDataService;
            _oneTimeActionService = oneTimeActionService;
        }

        /// <summary>
        /// Only an ArgumentException from the login service is turned into a failed Result, so it
        /// reaches subscribers as EmailSendingFailed carrying its message; any other exception
        /// leaves the method before anything is published.
        /// </summary>
        public async Task HandleAsync(SendLinkingEmail command)
        {
            Result result;
            try
            {
                result = await _logInService.SendVerificationEmailAsync(command.Email, command.IsMarketingConsentGiven);
            }
            catch (ArgumentException e)
            {
                result = Result.Failure(e.Message);
            }

            if (result.IsSuccess)
            {
                _logger.LogInformation("Verification email sent.");
                await _messageBus.PublishAsync(new EmailSent());
            }
            else
            {
                _logger.LogWarning($"Failed to sent email");
                await _messageBus.PublishAsync(new EmailSendingFailed(result.Error));
            }
        }

        public async Task HandleAsync(UpgradeJwt command)
        {
            // JWT upgrade and code verification end in the same pair of messages, so subscribers
            // cannot tell which path signed the user in.
            var result = await _authorizationService.UpgradeJwtAsync(command.Jwt);

            if (result.IsSuccess)
            {
                await _messageBus.PublishAsync(new SignInSuccess());
            }
            else
            {
                // SignInFailed carries no error detail from the Result.
                await _messageBus.PublishAsync(new SignInFailed());
            }
        }

        public async Task HandleAsync(VerifyCodeCommand command)
        {
            var result = await _authorizationService.VerifyCodeAsync(command.VerificationCode);

            if (result.IsSuccess)
            {
                await _messageBus.PublishAsync(new SignInSuccess());
            }
            else
            {
                await _messageBus.PublishAsync(new SignInFailed());
            }
        }

        /// <summary>
        /// Steps run strictly in sequence. The VPN is disconnected first; then trackers, cached
        /// user details, the referral link and the one-time action are removed, the JWT is
        /// invalidated and authorization details are deleted. UserSignedOut is published last, so
        /// it is sent only after every step has finished; an exception in any step stops the rest,
        /// and nothing is published.
        /// </summary>
        public async Task HandleAsync(SignOutUser command)
        {
            await _messageBus.HandleAsync(new DisconnectVpn());
            _logger.LogInformation("Vpn disconnected.");
            await _messageBus.HandleAsync(new ClearTrackersCommand());
            _logger.LogInformation("Trackers deleted.");
            await _userDetailsQueryService.InvalidateCache();
            _logger.LogInformation("User details deleted.");
            await _customDataService.DeleteAsync(CustomDataName.ReferralLink);
            _logger.LogInformation("Referral link deleted.");
            // The action name is a literal repeated in the session-expiry path; both must use the
            // same string to remove the same record.
            await _oneTimeActionService.RemoveActionAsync("UnlockPrivacyProServersDialogShown");
            _logger.LogInformation("UnlockPrivacyProServersDialogShown action removed.");
            await _authorizationService.LogOutUser();
            _logger.LogInformation("User jwt invalidated.");
            await _authorizationService.DeleteUserDetailsAsync();
            _logger.LogInformation("User authorization details deleted.");
            await _messageBus.PublishAsync(new UserSignedOut());
        }

        public async Task HandleAsync(SendProtectMyDevicesLinkCommand message)
        {
            // With CancellationToken.None this send cannot be cancelled from here; a false result
            // publishes the failure message and returns before the success message.
            var isSuccess = await _deviceProtectionService.SendLinkAsync(CancellationToken.None);

            if (isSuccess == false)
            {
                await _messageBus.PublishAsync(new ProtectDevicesLinkSendingFailedMessage());
                return;
            }

            await _messageBus.PublishAsync(new ProtectDevicesLinkSentSuccessfullyMessage());
        }

        /// <summary>
        /// Same teardown as SignOutUser, except that LogOutUser is not called and the log opens
        /// with the expiry notice; subscribers receive the same UserSignedOut message either way.
        /// </summary>
        public async Task HandleAsync(UserSessionExpiredCommand message)
        {
            _logger.LogInformation("User session expired.");
            await _messageBus.HandleAsync(new DisconnectVpn());
            _logger.LogInformation("Vpn disconnected.");
            await _messageBus.HandleAsync(new ClearTrackersCommand());
            _logger.LogInformation("Trackers deleted.");
            await _userDetailsQueryService.InvalidateCache();
            _logger.LogInformation("User details deleted.");
            await _customDataService.DeleteAsync(CustomDataName.ReferralLink);
            _logger.LogInformation("Referral link deleted.");
            await _oneTimeActionService.RemoveActionAsync("UnlockPrivacyProServersDialogShown");
            _logger.LogInformation("UnlockPrivacyProServersDialogShown action removed.");
            await _authorizationService.DeleteUserDetailsAsync();
            _logger.LogInformation("User authorization details deleted.");
            await _messageBus.PublishAsync(new UserSignedOut());
        }

        /// <summary>
        /// A narrower teardown, reached from the remote configuration restriction: only the VPN
        /// connection and authorization details go, while trackers, cached user details, the
        /// referral link and the one-time action stay. ApplicationRestrictionMessage, not
        /// UserSignedOut, is published afterward.
        /// </summary>
        public async Task HandleAsync(ApplicationUsageRestrictedCommand message)
        {
            await _messageBus.HandleAsync(new DisconnectVpn());
            _logger.LogInformation("Vpn disconnected.");
            await _authorizationService.DeleteUserDetailsAsync();
            _logger.LogInformation("User authorization details deleted.");
            await _messageBus.PublishAsync(new ApplicationRestrictionMessage());
        }
    }
}
