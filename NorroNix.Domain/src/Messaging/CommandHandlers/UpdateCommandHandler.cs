/*
 * Handles two update commands through IUpdateService. CheckForUpdate compares the available
 * version with the installed one. It publishes VerifyAppUpdate when the available version is
 * newer, and NewestVersionInstalled otherwise, but only for manual checks. InstallUpdate fetches
 * the available version again and installs it.
 */
namespace NorroNix.Domain.Messaging.CommandHandlers
{
    using NorroNix.Domain.Messaging.Commands;
    using NorroNix.Domain.Messaging.Messages;
    using NorroNix.Domain.Services;
    using Microsoft.Extensions.Logging;
    using System.Threading.Tasks;

    internal class UpdateCommandHandler : ICommandHandler<CheckForUpdate>, ICommandHandler<InstallUpdate>
    {
        private readonly ILogger<UpdateCommandHandler> _logger;
        private readonly IMessageBus _messageBus;
        private readonly IUpdateService _updateService;
        private readonly IVersionCompareService _versionCompareService;

        public UpdateCommandHandler(
            ILogger<UpdateCommandHandler> logger,
            IMessageBus messageBus,
            IUpdateService updateService,
            IVersionCompareService versionCompareService)
        {
            _logger = logger;
            _messageBus = messageBus;
            _updateService = updateService;
            _versionCompareService = versionCompareService;
        }

        public async Task HandleAsync(CheckForUpdate checkForUpdate)
        {
            var updateInfo = await _updateService.GetAvailableVersionAsync();

            // A newer version always leads to VerifyAppUpdate and a return, so
            // NewestVersionInstalled is never sent in that case.
            if (_versionCompareService.IsAvailableVersionNewer(updateInfo))
            {
                _logger.LogInformation($"New version is available: {updateInfo.LatestVersion}.");
                await _messageBus.PublishAsync(new VerifyAppUpdate(updateInfo));
                return;
            }

            // Automatic checks that find nothing newer stay silent; only a user-triggered check
            // gets confirmation that the newest version is installed.
            if (checkForUpdate.IsManualTrigger)
            {
                await _messageBus.PublishAsync(new NewestVersionInstalled());
            }
        }

        public async Task HandleAsync(InstallUpdate installUpdate)
        {
            // The version is looked up again at install time rather than taken from an earlier
            // check, and no newer-than-installed comparison is made here.
            var update = await _updateService.GetAvailableVersionAsync();
            await _updateService.UpdateAsync(update);
        }
    }
}
