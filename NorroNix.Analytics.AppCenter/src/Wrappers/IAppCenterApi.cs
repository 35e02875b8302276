/*
 * Contract over the App Center SDK calls the services need, letting them use an injected singleton
 * instead of the static SDK classes.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorroNix.Analytics.AppCenter.Wrappers
{
    internal interface IAppCenterApi
    {
        Task SetEnableAsync(bool enabled);

        void TrackCrashes(Exception exception, IDictionary<string, string>? properties = null, params ErrorAttachmentLog[] attachments);

        void TrackEvent(string name, IDictionary<string, string>? properties = null);

        void ChangeUserId(string userId);
    }
}
