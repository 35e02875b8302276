/*
 * Validates the email address and forwards it with the marketing consent flag to the login API
 * client, which sends the verification email request.
 */
using System;
using System.Threading.Tasks;
using NorroNix.Authorization.Dto;
using NorroNix.Authorization.Services.Contracts;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Services;

namespace NorroNix.Authorization;

internal class LogInService : ILogInService
{
    private readonly ILogInApiClient _logInApi;

    public LogInService(ILogInApiClient logInApi)
    {
        _logInApi = logInApi;
    }

    public Task<Result> SendVerificationEmailAsync(string email, bool isMarketingConsentGiven)
    {
        // A blank or whitespace email throws ArgumentException instead of producing a failed
        // Result.
        EmailShouldNotBeNullOrEmpty(email);

        var request = new LoginRequest
        {
            Email = email,
            MarketingConsent = isMarketingConsentGiven,
        };

        // The client's task is returned without awaiting, so its Result reaches the caller
        // unchanged.
        return _logInApi.LogInRequestAsync(request);
    }

    private void EmailShouldNotBeNullOrEmpty(string email)
    {
        if (string.IsNullOrWhiteSpace(email))
        {
            throw new ArgumentException("Email should not be null or empty string.", nameof(email));
        }
    }
}
