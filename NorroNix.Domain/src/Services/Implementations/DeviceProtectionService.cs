/*
 * Sends an authenticated POST with no body to the device-link endpoint and reports only whether it
 * succeeded.
 */
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;

namespace NorroNix.Domain.Services.Implementations;

/// <summary>
/// Asks the User service to e-mail the signed-in user a link for setting up another device.
/// </summary>
internal class DeviceProtectionService : IDeviceProtectionService
{
    private const string Endpoint = "/v1/user/device_link";

    private readonly IAtlasHttpMessageHandler _atlasHttpMessageHandler;
    private readonly IAuthorizationService _authorizationService;

    public DeviceProtectionService(IAtlasHttpMessageHandler atlasHttpMessageHandler, IAuthorizationService authorizationService)
    {
        _atlasHttpMessageHandler = atlasHttpMessageHandler;
        _authorizationService = authorizationService;
    }

    public async Task<bool> SendLinkAsync(CancellationToken cancellationToken)
    {
        var token = await _authorizationService.GetTokenAsync(cancellationToken);

        // Without a token the request is never sent, and the result is false.
        if (string.IsNullOrEmpty(token))
        {
            return false;
        }

        // The caller's cancellation token cancels both the token lookup and the request.
        var response = await _atlasHttpMessageHandler.SendAsync(
            new AtlasHttpRequest(AtlasWebService.User, HttpMethod.Post, Endpoint) { Bearer = token }, cancellationToken);

        // A null response counts as a failure, the same as a non-success status.
        return response?.IsSuccessStatusCode ?? false;
    }
}
