/*
 * Answers a data cap limit request by reading the remote configuration and publishing the usage
 * limit in megabytes, but only when a positive limit is configured.
 */
using System.Threading.Tasks;
using NorroNix.Domain.Messaging.Commands.DataCap;
using NorroNix.Domain.Messaging.Messages.DataCap;
using NorroNix.Domain.Services;

namespace NorroNix.Domain.Messaging.CommandHandlers;

public class DataCapCommandHandler : ICommandHandler<GetDataCapLimitCommand>
{
    private readonly IRemoteConfigurationService _remoteConfigurationService;
    private readonly IMessageBus _messageBus;
    
    public DataCapCommandHandler(IRemoteConfigurationService remoteConfigurationService, IMessageBus messageBus)
    {
        _remoteConfigurationService = remoteConfigurationService;
        _messageBus = messageBus;
    }
    
    public async Task HandleAsync(GetDataCapLimitCommand message)
    {
        var config = await _remoteConfigurationService.GetConfigurationAsync(false);
        // The null-conditional chain makes a missing configuration, a missing DataCapInfo, or a
        // limit of zero or below all fail this test, and in those cases no message is published.
        if(config?.DataCapInfo?.UsageLimitMb > 0)
        {
            await _messageBus.PublishAsync(new DataCapLimitMessage(config.DataCapInfo.UsageLimitMb));
        }
    }
}
