/*
 * Holds one analytics event as AnalyticsService builds it: event name, user and install
 * identifiers, timestamp, parameters, and app and OS details read from providers.
 */
using System.Collections.Generic;

namespace NorroNix.Analytics.Hermes.Dto
{
    internal class HermesEvent
    {
        public string Name { get; set; }
        /// <summary>
        /// Empty string when no user details are known.
        /// </summary>
        public string UserUuid { get; set; }
        public long Timestamp { get; set; }
        public string CountryCode { get; set; }
        public IDictionary<string, string> EventParams { get; set; }
        public string UserAgent { get; set; }
        public string OsType { get; set; }
        public string OsVersion { get; set; }
        public string AppId { get; set; }
        public string AppVersion { get; set; }
        public string Language { get; set; }
        public string InstallId { get; set; }
    }
}
