/*
 * Keeps one encrypted JWT in the account repository and uses the API client to obtain, renew,
 * upgrade and revoke it. Login goes through VerifyCodeAsync: the verification code is traded for a
 * token, that token is confirmed for an authentication token, and the upgraded result is stored by
 * UpdateTokenAsync. Reads go through GetStoredJwtTokenAsync, which renews a token within seven
 * days of expiry and publishes UserSessionExpiredCommand once renewal fails after expiry. Every
 * lookup uses only the first record the repository returns.
 */
using System;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Authorization.Services.Contracts;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Extensions;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;

namespace NorroNix.Authorization;

internal class AuthorizationService : IAuthorizationService
{
    private readonly IRepository<AccountAuthorizationDetails> _accountRepository;
    private readonly IAuthorizationApiClient _atlasApiClient;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IMessageBus _messageBus;

    public AuthorizationService(IAuthorizationApiClient atlasApiClient, IRepository<AccountAuthorizationDetails> accountRepository,
                                IDateTimeProvider dateTimeProvider, IMessageBus messageBus)
    {
        _atlasApiClient = atlasApiClient;
        _accountRepository = accountRepository;
        _dateTimeProvider = dateTimeProvider;
        _messageBus = messageBus;
    }

    /// <summary>
    /// Only the first record is removed; with none stored, nothing happens.
    /// </summary>
    public async Task DeleteUserDetailsAsync()
    {
        var accountDetails = (await _accountRepository.GetAsync(CancellationToken.None)).FirstOrDefault();

        if (accountDetails is not null)
        {
            await _accountRepository.RemoveAsync(accountDetails);
        }
    }

    /// <summary>
    /// Logs out on the server only and keeps the local record; reading the token first may itself
    /// renew it or publish the session-expired command.
    /// </summary>
    public async Task LogOutUser()
    {
        var token = await GetStoredJwtTokenAsync(CancellationToken.None);

        if (string.IsNullOrEmpty(token))
        {
            return;
        }

        await _atlasApiClient.LogOutUserAsync(token);
    }

    public async Task<string> GetTokenAsync(CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return string.Empty;
        }

        var token = await GetStoredJwtTokenAsync(cancellationToken);
        // A cancelled token and a whitespace-only result both come back as string.Empty, so
        // callers only need to test for empty.
        return !string.IsNullOrWhiteSpace(token) ? token : string.Empty;
    }

    public async Task UpdateTokenAsync(string token)
    {
        TokenShouldNotBeNullOrEmpty(token);

        var accountDetails = (await _accountRepository.GetAsync(CancellationToken.None)).FirstOrDefault();

        // With no record yet, one is created with a fresh Guid instead of updated.
        if (accountDetails is null) 
        {
            await CreateAccountDetails(token);
            return;
        }

        accountDetails.Jwt = token.Encrypt();
        await _accountRepository.UpdateAsync(accountDetails);
    }

    public async Task<Result> UpgradeJwtAsync(string token)
    {
        TokenShouldNotBeNullOrEmpty(token);

        var data = await _atlasApiClient.UpgradeTokenAsync(token);

        // The client returns null for every transport, status and parse failure, so this one check
        // covers them all.
        if (string.IsNullOrWhiteSpace(data?.Token))
        {
            return Result.Failure("Failed to exchange token");
        }

        await UpdateTokenAsync(data.Token);

        return Result.Success();
    }

    public async Task<Result> VerifyCodeAsync(string code)
    {
        if (string.IsNullOrWhiteSpace(code))
        {
            throw new ArgumentException("Verification code should not be null or empty string.", nameof(code));
        }

        var tokenResults = await _atlasApiClient.VerifyCodeAsync(code);

        if (string.IsNullOrWhiteSpace(tokenResults?.Token))
        {
            return Result.Failure("Failed to verify code");
        }

        var authenticationToken = await GetAuthenticationToken(tokenResults.Token);
        // Three remote calls run in order (verify, confirm, upgrade), and the first one that fails
        // decides the failure message.
        return authenticationToken is null ? Result.Failure("Failed to receive authentication token.") : await UpgradeJwtAsync(authenticationToken);
    }

    private async Task CreateAccountDetails(string token)
    {
        await _accountRepository.CreateAsync(new AccountAuthorizationDetails
        {
            Guid = Guid.NewGuid().ToString(),
            Jwt = token.Encrypt()
        });
    }

    private async Task<string> GetAuthenticationToken(string token)
    {
        var confirmation = await _atlasApiClient.ConfirmAuthenticationAsync(token);

        if (string.IsNullOrWhiteSpace(confirmation?.Token))
        {
            return null;
        }

        return confirmation.Token;
    }

    private async Task<string> GetStoredJwtTokenAsync(CancellationToken cancellationToken)
    {
        var accounts = await _accountRepository.GetAsync(cancellationToken);

        var accountDetails = accounts.FirstOrDefault();

        if (accountDetails is null)
        {
            return string.Empty;
        }

        var decryptedJwt = accountDetails.Jwt.Decrypt();

        // An empty decrypt result is taken to mean the stored value is plain text, which is
        // re-saved through UpdateTokenAsync so it gets encrypted.
        if (string.IsNullOrEmpty(decryptedJwt))
        {
            decryptedJwt = accountDetails.Jwt;
            await UpdateTokenAsync(decryptedJwt);
        }

        // ReadJwtToken parses without checking the signature and throws if the string is not a
        // JWT; ValidTo is DateTime.MinValue when the token has no exp claim.
        var jwt = new JwtSecurityTokenHandler().ReadJwtToken(decryptedJwt);

        // Unable to read jwt, can't determine expiration date.
        // Try to renew, set date to some arbitrary date that is certainly passed.
        // We do this because we can't determine expiration date ourselves.
        if (jwt.ValidTo == DateTime.MinValue)
        {
            // Because the clock is already past this fixed date, any failed renewal from this
            // branch ends the session.
            return await RenewJwtAsync(accountDetails, new DateTime(2020, 12, 31, new GregorianCalendar()));
        }

        // Seven-day window: with now at day 0, a token valid to day 10 is returned as is, while
        // one valid to day 5 goes to RenewJwtAsync.
        if (_dateTimeProvider.UtcNow().AddDays(7) < jwt.ValidTo)
        {
            return decryptedJwt;
        }

        return await RenewJwtAsync(accountDetails, jwt.ValidTo);
    }

    private async Task<string> RenewJwtAsync(AccountAuthorizationDetails accountDetails, DateTime expireDateTime)
    {
        var decryptedJwt = accountDetails.Jwt.Decrypt();
        var newJwt = await _atlasApiClient.RenewTokenAsync(decryptedJwt);

        // If renewal fails, the old token is still used before expireDateTime: a token valid to
        // day 5 is returned at day 3, but at day 6 the session-expired command is published and an
        // empty string returned.
        if (string.IsNullOrWhiteSpace(newJwt?.Token))
        {
            if (_dateTimeProvider.UtcNow() < expireDateTime)
            {
                return decryptedJwt;
            }

            await _messageBus.HandleAsync(new UserSessionExpiredCommand());
            return string.Empty;
        }

        // The renewed token is saved before it is returned.
        await UpdateTokenAsync(newJwt.Token);
        return newJwt.Token;
    }

    private void TokenShouldNotBeNullOrEmpty(string token)
    {
        if (string.IsNullOrWhiteSpace(token))
        {
            throw new ArgumentException("Token should not be null or empty string.", nameof(token));
        }
    }
}
