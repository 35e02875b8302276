/*
 * Serializes a UserFeedbackRequest with the snake-case settings and posts it to the User service
 * with the user's bearer token; the result is only whether the call succeeded.
 */
using Newtonsoft.Json;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Settings;

namespace NorroNix.Domain.Services.Implementations;

/// <summary>
/// Posts the user's feedback to the User service.
/// </summary>
internal class UserFeedbackService : IUserFeedbackService
{
    private const string Endpoint = "/v1/feedback";

    private readonly IAtlasHttpMessageHandler _atlasHttpMessageHandler;
    private readonly IAuthorizationService _authorizationService;

    public UserFeedbackService(IAtlasHttpMessageHandler atlasHttpMessageHandler, IAuthorizationService authorizationService)
    {
        _atlasHttpMessageHandler = atlasHttpMessageHandler;
        _authorizationService = authorizationService;
    }

    public async Task<bool> SendFeedbackAsync(UserFeedbackRequest request)
    {
        // The token lookup cannot be cancelled here. Unlike the device-link request, this request
        // is sent whatever token comes back.
        var response = await _atlasHttpMessageHandler.SendAsync(new AtlasHttpRequest(AtlasWebService.User, HttpMethod.Post, Endpoint)
        {
            Bearer = await _authorizationService.GetTokenAsync(CancellationToken.None),
            JsonPayload = JsonConvert.SerializeObject(request, JsonSerializerSettingsProvider.SnakeCaseSerializer)
        });

        // Null and non-success responses both yield false.
        return response?.IsSuccessStatusCode ?? false;
    }
}
