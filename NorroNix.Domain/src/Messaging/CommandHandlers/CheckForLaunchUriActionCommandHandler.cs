/*
 * Handles a CheckForLaunchUriAction command by parsing its launch URI, reading the token query
 * parameter, and publishing an UpgradeJwt message on the message bus when that token is non-empty.
 */
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Messaging.Messages;
using NorroNix.Domain.Services;
using Microsoft.Extensions.Logging;
using System.Web;

namespace NorroNix.Domain.Messaging.CommandHandlers
{
    internal class CheckForLaunchUriActionCommandHandler : ICommandHandler<CheckForLaunchUriAction>
    {
        private readonly ILogger<CheckForLaunchUriActionCommandHandler>     _logger;
        private readonly IMessageBus                                        _messageBus;

        public CheckForLaunchUriActionCommandHandler(ILogger<CheckForLaunchUriActionCommandHandler> logger, IMessageBus messageBus)
        {
            _logger = logger;
            _messageBus = messageBus;
        }

        /// <summary>
        /// A string that is not an absolute URI is logged and dropped, with no message published.
        /// </summary>
        public async Task HandleAsync(CheckForLaunchUriAction message)
        {
            var uriText = message.UriString;

            Uri? uri;
            if (!Uri.TryCreate(uriText, UriKind.Absolute, out uri))
            {
                _logger.LogWarning($"Unknown launch uri '{uriText}'.");
                return;
            }

            // A URI with no token parameter gives null, and one with an empty value such as
            // ?token= gives an empty string; neither publishes anything.
            var token = GetJwtTokenFromUriString(uri);
            if (!string.IsNullOrEmpty(token))
            {
                await _messageBus.HandleAsync(new UpgradeJwt { Jwt = token });
            }
        }

        private string GetJwtTokenFromUriString(Uri uri)
        {
            // ParseQueryString decodes percent-escapes, and Get joins repeated token values with
            // commas.
            var queryParameters = HttpUtility.ParseQueryString(uri.Query);
            // For example, ?token=a%2Bb returns a+b, while an unescaped + in the query becomes a
            // space.
            return queryParameters.Get("token");
        }
    }
}
