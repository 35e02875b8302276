/*
 * Meters a free user's VPN traffic on a timer. StartCountingAsync records the connected adapter
 * and its usage reading as a baseline, and each tick of a repeating timer runs CountAsync.
 * CountAsync posts the growth since that baseline to the usage endpoint and publishes the total
 * the server returns. When that total reaches the configured limit, counting stops and the bus is
 * told to disconnect and block. ShouldConnectionBeBlockedAsync applies the same limit before a
 * connection, and a UserDetailsChanged message for a non-free user stops the timer.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Messaging.Messages.DataCap;
using NorroNix.Domain.Settings;
using Timer = System.Timers.Timer;

namespace NorroNix.Domain.Services.Implementations;

/// <summary>
/// Counts a free user's traffic on the VPN adapter while connected and adds it, in whole
/// megabytes, to the month's usage the Bndw service keeps. At the remote configuration's limit the
/// VPN is disconnected and connecting is blocked.
/// </summary>
internal class DataCapService : IDataCapService
{
    private const string Endpoint = "/v1/usage";

    private readonly IAtlasHttpMessageHandler _atlasHttpMessageHandler;
    private readonly IAuthorizationService _authorizationService;
    private readonly ILocalNetworkService _localNetworkService;
    private readonly ILogger<DataCapService> _logger;
    private readonly IMessageBus _messageBus;
    private readonly IRemoteConfigurationService _remoteConfigurationService;
    private readonly IVpnConnectionManager _vpnConnectionManager;

    /// <summary>
    /// _interfaceName and _countedUsage are set together by StartCountingAsync and read on every
    /// tick; _countedUsage is the adapter reading whose growth has already been posted.
    /// </summary>
    private string _interfaceName;
    private double _countedUsage;
    /// <summary>
    /// Null while not counting; it is replaced on each start.
    /// </summary>
    private Timer _timer;

    public DataCapService(IAtlasHttpMessageHandler atlasHttpMessageHandler, IAuthorizationService authorizationService,
        ILocalNetworkService localNetworkService, ILogger<DataCapService> logger, IMessageBus messageBus,
        IRemoteConfigurationService remoteConfigurationService, IVpnConnectionManager vpnConnectionManager)
    {
        _atlasHttpMessageHandler = atlasHttpMessageHandler;
        _authorizationService = authorizationService;
        _localNetworkService = localNetworkService;
        _logger = logger;
        _messageBus = messageBus;
        _remoteConfigurationService = remoteConfigurationService;
        _vpnConnectionManager = vpnConnectionManager;
        // The service subscribes itself, so HandleAsync runs on every UserDetailsChanged message.
        _messageBus.Subscribe<UserDetailsChanged>(this);
    }

    public Task<long> GetUsedDataAsync()
    {
        return SendUsageAsync(HttpMethod.Get, null);
    }

    public async Task<bool> ShouldConnectionBeBlockedAsync(UserDetailsDto details, CancellationToken token)
    {
        // Non-free users and null details are never blocked and cause no network call.
        if (details?.GroupType != UserGroupType.Free)
        {
            return false;
        }

        var limit = await GetLimitAsync();
        // A limit of 0 disables the cap, and 0 is also the value when the configuration or its
        // DataCapInfo is missing. Otherwise usage equal to the limit already blocks: 500 used of
        // 500 returns true.
        return limit > 0 && await GetUsedDataAsync() >= limit;
    }

    public Task StartCountingAsync(int interval)
    {
        // Disposing any earlier timer first keeps a second start from leaving two timers that post
        // the same growth.
        _timer?.Dispose();
        _interfaceName = _vpnConnectionManager.GetConnectedInterfaceName();
        // The adapter's current reading becomes the baseline, so traffic from before counting
        // started is never posted.
        _countedUsage = _localNetworkService.GetNetworkUsage(_interfaceName);
        _timer = new Timer(interval) { AutoReset = true };
        // Nothing awaits this event handler, so CountAsync catches and logs every exception
        // itself.
        _timer.Elapsed += async (sender, args) => await CountAsync();
        _timer.Start();
        return Task.CompletedTask;
    }

    public Task StopCountingAsync()
    {
        _timer?.Dispose();
        _timer = null;
        return Task.CompletedTask;
    }

    public Task HandleAsync(UserDetailsChanged message)
    {
        // Free users keep counting; any other group, and null details, stop the timer.
        return message.UserDetails?.GroupType == UserGroupType.Free ? Task.CompletedTask : StopCountingAsync();
    }

    private async Task CountAsync()
    {
        try
        {
            // This is the growth since the last posted reading, truncated toward zero. A reading
            // of 1203.7 over a baseline of 1200 gives 3, and the 0.7 carries over to a later tick.
            var newUsage = (long)(_localNetworkService.GetNetworkUsage(_interfaceName) - _countedUsage);

            // Growth of less than one whole unit is not posted, and the baseline stays where it
            // is, so the fraction adds up across ticks.
            if (newUsage < 1)
            {
                return;
            }

            // The baseline moves by exactly the posted amount, so the next tick measures from
            // here.
            _countedUsage += newUsage;
            // The POST returns the server's running total, and that total, not a local sum, is
            // published and compared with the limit; a failed response yields 0.
            var usedData = await SendUsageAsync(HttpMethod.Post, newUsage);
            await _messageBus.PublishAsync(new UsedDataMessage { UsedData = usedData });

            var limit = await GetLimitAsync();
            // Counting stops first so that no later tick posts past the limit. Then the limit
            // message is published, the VPN is disconnected through the bus, and the blocked state
            // is published.
            if (limit > 0 && usedData >= limit)
            {
                await StopCountingAsync();
                await _messageBus.PublishAsync(new DataLimitReached());
                await _messageBus.HandleAsync(new DisconnectVpn());
                await _messageBus.PublishAsync(new ConnectionBlocked());
            }
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Failed to count the used data.");
        }
    }

    private async Task<int> GetLimitAsync()
    {
        // The result is 0 when the configuration, its DataCapInfo or UsageLimitMb is missing.
        return (await _remoteConfigurationService.GetConfigurationAsync())?.DataCapInfo?.UsageLimitMb ?? 0;
    }

    private async Task<long> SendUsageAsync(HttpMethod method, long? newUsage)
    {
        // A null newUsage, as GetUsedDataAsync passes, sends no payload. A value is wrapped in
        // DataUsage and serialized with the snake-case settings.
        var response = await _atlasHttpMessageHandler.SendAsync(new AtlasHttpRequest(AtlasWebService.Bndw, method, Endpoint)
        {
            Bearer = await _authorizationService.GetTokenAsync(CancellationToken.None),
            JsonPayload = newUsage == null ? null : JsonConvert.SerializeObject(new DataUsage { UsedData = newUsage.Value },
                JsonSerializerSettingsProvider.SnakeCaseSerializer)
        });

        // A null or non-success response reads as 0 used, which never reaches a positive limit.
        if (response?.IsSuccessStatusCode != true)
        {
            return 0;
        }

        return JsonConvert.DeserializeObject<DataUsage>(await response.Content.ReadAsStringAsync(),
            JsonSerializerSettingsProvider.SnakeCaseSerializer)!.UsedData;
    }

    /// <summary>
    /// DataUsage is the shape of both the POST body and the response body.
    /// </summary>
    private class DataUsage
    {
        public long UsedData { get; set; }
    }
}
