/*
 * Loads the user's account details from the user-details API and derives from them the
 * credentials, group type, expiry and feature flags. The raw API response is held in IMemoryCache
 * for ten seconds. A static UserDetailsDto shared by all instances sits in front of a single
 * stored UserDetails record. Reads try the static copy, then the store, then the API, and a stored
 * hit also triggers a background refresh. Refreshes persist changes and publish
 * UserDetailsChanged, and InvalidateCache clears all three layers so the next read goes to the
 * API.
 */
using System.Net;
using NorroNix.Connections.Data.Converters;
using NorroNix.Connections.Data.Dto;
using NorroNix.Connections.Data.Extensions;
using NorroNix.Connections.Data.Services.Contracts;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Persistence;
using NorroNix.Domain.Services;
using NorroNix.Persistence.Dto;
using Microsoft.Extensions.Caching.Memory;

namespace NorroNix.Connections.Data;

internal class UserDetailsQueryService : IUserDetailsQueryService
{
    private const string UserResponseKey = "UserResponse";
    private const string ShieldCode = "shield";
    private const string BreachScannerCode = "breach_scanner";
    /// <summary>
    /// Used both to write ExpireDate and to compare it in IsUserServiceExpired, so expiry is judged
    /// by calendar day only.
    /// </summary>
    private const string DateTimeFormat = "yyyy-MM-dd";

    /// <summary>
    /// Static so the value outlives the transient instances. It is null until the first successful
    /// load and after InvalidateCache.
    /// </summary>
    private static UserDetailsDto? _userDetails;

    private readonly IMemoryCache _cache;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IMessageBus _messageBus;
    private readonly IRepository<UserDetails> _userDetailsRepository;
    private readonly IUserDetailsApi _userDetailsApi;

    public UserDetailsQueryService(IUserDetailsApi userDetailsApi,
        IMemoryCache cache,
        IMessageBus messageBus,
        IDateTimeProvider dateTimeProvider,
        IRepository<UserDetails> userDetailsRepository)
    {
        _userDetailsApi = userDetailsApi;
        _cache = cache;
        _messageBus = messageBus;
        _dateTimeProvider = dateTimeProvider;
        _userDetailsRepository = userDetailsRepository;
    }

    /// <summary>
    /// Bypasses the static copy and the store, although the API response may still come from the
    /// ten-second cache.
    /// </summary>
    public async Task<UserDetailsDto?> ForceGetUserDetailsAsync(CancellationToken token)
    {
        if (token.IsCancellationRequested)
        {
            return null;
        }

        var details = await GetUserResponseAsync(token);
        var dto = CreateUserDetailsFromResponse(details);
        // Persistence runs in an async void method, so this returns the dto while the store write
        // and publish may still be in progress.
        UpdateUserDetails(dto);

        return dto;
    }

    /// <summary>
    /// Missing details or an empty expiry count as not expired.
    /// </summary>
    public async Task<bool> IsUserServiceExpired()
    {
        var userDetails = await GetUserDetailsAsync(CancellationToken.None);
        if (userDetails is null || string.IsNullOrWhiteSpace(userDetails.ExpireDate))
        {
            return false;
        }

        // Both sides are day-only values, so a service expiring today is not yet expired; only an
        // earlier day returns true.
        return DateTime.Parse(userDetails.ExpireDate) <
               DateTime.Parse(_dateTimeProvider.UtcNow()
                   .ToString(DateTimeFormat, System.Globalization.CultureInfo.InvariantCulture));
    }

    public async Task<NetworkCredential?> GetUserCredentialsAsync(CancellationToken token)
    {
        if (token.IsCancellationRequested)
        {
            return null;
        }

        // The chosen service may be expired, following GetActiveService's fallback order, and its
        // credentials are still returned.
        var service = GetActiveService(await GetUserResponseAsync(token));

        return service is null
            ? null
            : new NetworkCredential(service.Meta.Username, service.Meta.Password);
    }

    public async Task<UserDetailsDto?> GetUserDetailsAsync(CancellationToken token)
    {
        if (token.IsCancellationRequested)
        {
            // On cancellation it returns whatever is in memory, possibly null, without going to
            // the store or API.
            return _userDetails;
        }

        if (_userDetails is not null)
        {
            return _userDetails;
        }

        var storedDetails = (await _userDetailsRepository.GetAsync(token)).FirstOrDefault();
        if (storedDetails is null)
        {
            // With nothing stored, the caller waits for the API. Persisting then happens through
            // ForceGetUserDetailsAsync.
            return await ForceGetUserDetailsAsync(token);
        }
        else
        {
            _userDetails = storedDetails.ToUserDetailsDto();
        }

        // Fire-and-forget refresh, so the stored value is returned now and a later call sees any
        // update.
        _ = Task.Run(() => ForceGetUserDetailsAsync(token), token);

        return _userDetails;
    }

    public async Task InvalidateCache()
    {
        // All three layers are cleared, so the next GetUserDetailsAsync cannot fall back to an
        // older response, record or in-memory copy.
        _cache.Remove(UserResponseKey);
        var storedUserDetails = (await _userDetailsRepository.GetAsync(CancellationToken.None)).FirstOrDefault();
        if (storedUserDetails is not null)
        {
            await _userDetailsRepository.RemoveAsync(storedUserDetails);
        }

        _userDetails = null;
    }

    private async void CreateOrUpdateStoredDetails(UserDetailsDto details)
    {
        // Only these five fields decide whether anything is written or published. A response
        // differing only in email, group id or marketing consent replaces the in-memory copy
        // without a repository write or message.
        if (_userDetails is not null
            && details.Guid == _userDetails.Guid
            && details.ExpireDate == _userDetails.ExpireDate
            && details.GroupType == _userDetails.GroupType
            && details.IsAtlasShieldAvailable == _userDetails.IsAtlasShieldAvailable
            && details.IsDataBreachAvailable == _userDetails.IsDataBreachAvailable)
        {
            _userDetails = details;

            return;
        }

        // A single record is assumed: the first stored entry is updated, or one is created when
        // none exists.
        var storedUserDetails = (await _userDetailsRepository.GetAsync(CancellationToken.None)).FirstOrDefault();
        if (storedUserDetails is null)
        {
            await _userDetailsRepository.CreateAsync(details.ToUserDetails());
        }
        else
        {
            await UpdateUserDetails(details, storedUserDetails);
        }

        _userDetails = details;
        // Published only after the store holds the new values.
        await _messageBus.PublishAsync(new UserDetailsChanged(details));
    }

    private UserDetailsDto? CreateUserDetailsFromResponse(UserResponse? response)
    {
        if (response is null)
        {
            return null;
        }

        // Returns null when no service exists, so a user with no services never produces details
        // or overwrites what is stored.
        var service = GetActiveService(response);
        if (service is null)
        {
            return null;
        }

        return new UserDetailsDto
        {
            Guid = response.Uuid,
            GroupType = service.Code.UserGroupTypeFromCode(),
            GroupId = service.Meta.VpnServerGroups.First(),
            Email = response.Email,
            ExpireDate = service.Expires.ToString(DateTimeFormat, System.Globalization.CultureInfo.InvariantCulture),
            IsMarketingConsentGiven = response.MarketingConsent,
            IsAtlasShieldAvailable =
                response.Services.Any(s => s.Code == ShieldCode && s.Expires > _dateTimeProvider.UtcNow()),
            IsDataBreachAvailable = response.Services.Any(s =>
                s.Code == BreachScannerCode && s.Expires > _dateTimeProvider.UtcNow())
        };
    }

    /// <summary>
    /// Preference order: active Premium, active Free, any Premium, then the first service of
    /// any kind, expired or not.
    /// </summary>
    private Service? GetActiveService(UserResponse? userDetails)
    {
        return userDetails?.Services?
                   .FirstOrDefault(s =>
                       s.Code.UserGroupTypeFromCode() == UserGroupType.Premium && s.Expires > _dateTimeProvider.UtcNow())
               ?? userDetails?.Services?.FirstOrDefault(s =>
                   s.Code.UserGroupTypeFromCode() == UserGroupType.Free &&
                   s.Expires > _dateTimeProvider.UtcNow())
               ?? userDetails?.Services?.FirstOrDefault(s =>
                   s.Code.UserGroupTypeFromCode() == UserGroupType.Premium)
               ?? userDetails?.Services?.FirstOrDefault();
    }

    private async Task<UserResponse?> GetUserResponseAsync(CancellationToken token)
    {
        // A cache hit skips the API entirely, so calls within ten seconds share one request.
        if (_cache.TryGetValue(UserResponseKey, out UserResponse? response))
        {
            return response;
        }

        var tuple = await _userDetailsApi.GetUserDetailsAsync(token);
        if (!tuple.result.IsSuccess)
        {
            // Only an Unauthorized error raises the session-expired command. Other failures leave
            // response null and return it.
            if (tuple.result.Error == HttpStatusCode.Unauthorized.ToString())
            {
                await _messageBus.HandleAsync(new UserSessionExpiredCommand());
                return null;
            }
        }
        else
        {
            response = tuple.userDetails;
        }

        // Responses without services are not cached, so each call retries the API until services
        // appear.
        if (response?.Services is not null && response.Services.Count > 0)
        {
            _cache.Set(UserResponseKey, response, TimeSpan.FromSeconds(10));
        }

        return response;
    }

    private void UpdateUserDetails(UserDetailsDto? details)
    {
        if (details is null)
        {
            return;
        }

        CreateOrUpdateStoredDetails(details);
    }

    /// <summary>
    /// Awaited by CreateOrUpdateStoredDetails, so the change is published after the write.
    /// </summary>
    private async Task UpdateUserDetails(UserDetailsDto detailsFromResponse, UserDetails storedUserDetails)
    {
        storedUserDetails.GroupType = detailsFromResponse.GroupType;
        storedUserDetails.Guid = detailsFromResponse.Guid;
        storedUserDetails.ExpireDate = detailsFromResponse.ExpireDate;
        storedUserDetails.IsMarketingConsentGiven = detailsFromResponse.IsMarketingConsentGiven;
        storedUserDetails.IsAtlasShieldAvailable = detailsFromResponse.IsAtlasShieldAvailable;
        storedUserDetails.IsDataBreachAvailable = detailsFromResponse.IsDataBreachAvailable;

        await _userDetailsRepository.UpdateAsync(storedUserDetails);
    }
}
