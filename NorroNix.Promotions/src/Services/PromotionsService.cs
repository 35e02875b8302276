/*
 * Handles referral links, referral statistics and promo-code redemption. GetReferralLinkAsync
 * looks up the user's Guid, builds a Dynamic Links request that embeds it, and posts it through
 * its own HttpClient to the Firebase short-link service. The other two calls go through
 * IAtlasHttpMessageHandler with a bearer token from IAuthorizationService. All three swallow
 * errors: they log and return null or false, and the stats and redeem calls also report unexpected
 * exceptions to IAnalyticsService. No call needs another to have run first.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NorroNix.Domain.Dto;
using NorroNix.Domain.Dto.Referrals;
using NorroNix.Domain.Enums;
using NorroNix.Domain.Services;
using NorroNix.Domain.Settings;
using NorroNix.Promotions.Dto;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace NorroNix.Promotions.Services
{
    internal class PromotionsService : IPromotionsService
    {
        /// <summary>
        /// Sent as the minimum Android package version in every link's AndroidInfo.
        /// </summary>
        private const string AndroidMinPackageVersionCode = "61";
        private const string FirebaseApiKey = "YOUR_FIREBASE_API_KEY";
        private const string IosAppStoreId = "YOUR_APP_STORE_ID";
        /// <summary>
        /// The API key constant is appended directly to this query string when the request is
        /// built.
        /// </summary>
        private const string ReferralLinkEndpoint = "https://firebasedynamiclinks.googleapis.com/v1/shortLinks?key=";
        /// <summary>
        /// Passed as the offer value of every referral link built here.
        /// </summary>
        private const string ReferralOffer = "initial";
        /// <summary>
        /// The {0} slot takes the promo code via string.Format in RedeemCodeAsync; for example,
        /// SPRING gives /v1/promotion/SPRING/apply.
        /// </summary>
        private readonly string _endpoint = "/v1/promotion/{0}/apply";
        private readonly string _referralEndpoint = "/v1/user/referral_stats";
        private readonly IAnalyticsService _analyticsService;
        private readonly IAtlasHttpMessageHandler _atlasHttpMessageHandler;
        private readonly IAuthorizationService _authorizationService;
        private readonly HttpClient _httpClient;
        private readonly ILogger<PromotionsService> _logger;
        private readonly IUserDetailsQueryService _userDetailsQueryService;

        public PromotionsService(
            ILogger<PromotionsService> logger,
            IAuthorizationService authorizationService,
            IAnalyticsService analyticsService,
            IAtlasHttpMessageHandler atlasHttpMessageHandler,
            IHttpClientFactory httpClientFactory,
            IUserDetailsQueryService userDetailsQueryService)
        {
            _logger = logger;
            _authorizationService = authorizationService;
            _analyticsService = analyticsService;
            _atlasHttpMessageHandler = atlasHttpMessageHandler;
            _userDetailsQueryService = userDetailsQueryService;
            // One client per service instance; because the service is registered as transient,
            // each resolution gets its own client from the factory.
            _httpClient = httpClientFactory.CreateClient();
        }

        public async Task<ReferralLinkDto> GetReferralLinkAsync(CancellationToken cancellationToken)
        {
            // This check sits before the try block, so an already-canceled token returns null
            // without logging. Cancellation during the awaits below is caught by the general
            // handler and logged as an error.
            if (cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            try
            {
                var userDetails = await _userDetailsQueryService.GetUserDetailsAsync(cancellationToken);
                // A missing user, or a user without a Guid, ends here with null before any network
                // call.
                if (userDetails?.Guid == null)
                {
                    return null;
                }

                var requestBody = new ReferralRequest
                {
                    DynamicLinkInfo = CreateDynamicLinkInfo(userDetails.Guid, ReferralOffer)
                };

                // The request body uses the SnakeCaseSerializer settings, while the success
                // response below is read with default Newtonsoft settings.
                var body = JsonConvert.SerializeObject(requestBody, JsonSerializerSettingsProvider.SnakeCaseSerializer);
                if (string.IsNullOrWhiteSpace(body))
                {
                    return null;
                }

                var requestMessage =
                    new HttpRequestMessage(HttpMethod.Post, ReferralLinkEndpoint + FirebaseApiKey);
                requestMessage.Content = new StringContent(body, Encoding.UTF8, "application/json");

                // Sent with the raw HttpClient rather than IAtlasHttpMessageHandler, and no bearer
                // token is attached here.
                var response = await _httpClient.SendAsync(requestMessage, cancellationToken);

                var content = await response.Content.ReadAsStringAsync(cancellationToken);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<ReferralLinkDto>(content);
                }

                _logger.LogInformation($"{nameof(GetReferralLinkAsync)}: failed with status code {response.StatusCode}.");
                return null;
            }
            catch (Exception ex)
            {
                // Unlike the other two methods, failures here are only logged and are not sent to
                // IAnalyticsService.
                _logger.LogError(ex, $"{nameof(GetReferralLinkAsync)}: Unexpected error occurred.");
                return null;
            }
        }

        public async Task<ReferralStatsDto> GetReferralStatsAsync(CancellationToken cancellationToken)
        {
            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                // A null or empty token stops the call with null before any request is sent.
                var token = await _authorizationService.GetTokenAsync(cancellationToken);
                if (string.IsNullOrEmpty(token))
                {
                    return null;
                }

                var atlasHttpRequest = new AtlasHttpRequest(AtlasWebService.AtlasApi, HttpMethod.Get, _referralEndpoint)
                {
                    Bearer = token
                };

                var response = await _atlasHttpMessageHandler.SendAsync(atlasHttpRequest, cancellationToken);
                // Covers both a null response from the handler and a response without content.
                if (response?.Content == null)
                {
                    return null;
                }

                var content = await response.Content.ReadAsStringAsync(cancellationToken);
                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<ReferralStatsDto>(content,
                        JsonSerializerSettingsProvider.SnakeCaseSerializer);
                }

                _logger.LogInformation(
                    $"{nameof(GetReferralStatsAsync)}: failed with status code {response.StatusCode} and body: {content}.");
                return null;
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, $"{nameof(GetReferralStatsAsync)}: Unexpected error occurred.");
                // Exceptions are both logged and reported to analytics. Cancellation during the
                // awaits also lands here, since this method has no separate
                // OperationCanceledException handler.
                await _analyticsService.RecordExceptionAsync(exception);
                return null;
            }
        }

        public async Task<bool> RedeemCodeAsync(string promoCode, CancellationToken cancellationToken)
        {
            try
            {
                // Blank codes return false without fetching a token or sending anything; any other
                // code is inserted into the path unmodified.
                if (string.IsNullOrWhiteSpace(promoCode))
                {
                    return false;
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    return false;
                }

                var token = await _authorizationService.GetTokenAsync(cancellationToken);
                if (string.IsNullOrEmpty(token))
                {
                    return false;
                }

                var atlasHttpRequest =
                    new AtlasHttpRequest(AtlasWebService.AtlasApiV2, HttpMethod.Post, string.Format(_endpoint, promoCode))
                    {
                        Bearer = token
                    };

                var response = await _atlasHttpMessageHandler.SendAsync(atlasHttpRequest, cancellationToken);
                // A null response counts as failure; only the status code decides success, and the
                // body is not read.
                return response?.IsSuccessStatusCode ?? false;
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation is logged but, unlike other exceptions, not reported to analytics.
                // This handler must stay before the general one to take effect.
                _logger.LogError(ex, $"{nameof(RedeemCodeAsync)}: Operation was canceled.");
                return false;
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, $"{nameof(RedeemCodeAsync)}: Unexpected error occurred.");
                await _analyticsService.RecordExceptionAsync(exception);
                return false;
            }
        }

        /// <summary>
        /// Builds the link record sent to the short-link service. The uuid and offer are
        /// interpolated unescaped into the signup link's invitedby and offer query values; for
        /// example, a Guid abc and offer initial give invitedby=abc&amp;offer=initial.
        /// </summary>
        private static DynamicLinkInfo CreateDynamicLinkInfo(string uuid, string offer)
        {
            return new DynamicLinkInfo
            {
                DomainUriPrefix = "https://go.vendor.example",
                Link = $"https://account.vendor.example/signup?invitedby={uuid}&offer={offer}",
                AndroidInfo = new AndroidInfo
                {
                    AndroidPackageName = "com.norronix.free.android.proxy.secure",
                    AndroidMinPackageVersionCode = AndroidMinPackageVersionCode
                },
                IosInfo = new IosInfo
                {
                    IosBundleId = "om.norronix.free.ios.vpn.proxy",
                    IosAppStoreId = IosAppStoreId
                },
                SocialMetaTagInfo = new SocialMetaTagInfo
                {
                    SocialTitle = "SampleShield - Fastest Free VPN Service",
                    SocialDescription =
                        "SampleShield is a free VPN app that ensures private browsing by changing your IP address and encrypting your connections.",
                    SocialImageLink =
                        "https://www.vendor.example/assets/meta.png"
                }
            };
        }
    }
}
