/*
 * Forwards each IAppCenterApi call straight to the static App Center SDK entry points for
 * Analytics, Crashes and the user id.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorroNix.Analytics.AppCenter.Wrappers
{
    internal class AppCenterApi : IAppCenterApi
    {
        /// <summary>
        /// Completes only when both Analytics and Crashes have applied the new state.
        /// </summary>
        public Task SetEnableAsync(bool enabled) =>
           Task.WhenAll(
               Microsoft.AppCenter.Analytics.Analytics.SetEnabledAsync(enabled),
               Crashes.SetEnabledAsync(enabled));

        public void TrackEvent(string name, IDictionary<string, string>? properties = null) =>
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(name, properties);

        public void ChangeUserId(string userId) =>
            Microsoft.AppCenter.AppCenter.SetUserId(userId);

        /// <summary>
        /// Attachments arrive as a params array, so callers may pass any number of them, including
        /// none.
        /// </summary>
        public void TrackCrashes(
            Exception exception,
            IDictionary<string, string>? properties = null,
            params ErrorAttachmentLog[] attachments) => Crashes.TrackError(exception, properties, attachments);
    }
}
