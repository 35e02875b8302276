/*
 * Starts background work when InitializeServiceCommand arrives: periodic remote configuration
 * checks, network change detection and periodic update checks, each awaited one after another in
 * that order.
 */
namespace NorroNix.Domain.Messaging.CommandHandlers
{
    using NorroNix.Domain.Messaging.Commands;
    using NorroNix.Domain.Services;
    using System.Threading.Tasks;

    public class ServiceInitializationCommandHandler : ICommandHandler<InitializeServiceCommand>
    {
        /// <summary>
        /// Both intervals are millisecond counts: 3,600,000 = 60 × 60 × 1000 and 86,400,000 = 24 ×
        /// 3,600,000.
        /// </summary>
        private const int RemoteConfigInterval = 3600000; // 1 hour
        private const int UpdateInterval = 86400000; // 1 day
        private readonly ILocalNetworkService _localNetworkService;
        private readonly IRemoteConfigChecker _remoteConfigChecker;
        private readonly IUpdateChecker _updateChecker;

        public ServiceInitializationCommandHandler(ILocalNetworkService localNetworkService, IRemoteConfigChecker remoteConfigChecker, IUpdateChecker updateChecker)
        {
            _localNetworkService = localNetworkService;
            _remoteConfigChecker = remoteConfigChecker;
            _updateChecker = updateChecker;
        }

        public async Task HandleAsync(InitializeServiceCommand message)
        {
            // Each start is awaited before the next begins, so an exception here leaves network
            // detection and update checks unstarted.
            await _remoteConfigChecker.StartCheckingAsync(RemoteConfigInterval);
            await _localNetworkService.StartNetworkChangeDetect();
            await _updateChecker.StartCheckingAsync(UpdateInterval);
        }
    }
}
