/*
 * Gathers a fixed set of six version and platform values into a string map that is used as App
 * Center event and error properties.
 */
using NorroNix.Analytics.AppCenter.Services.Contracts;
using NorroNix.Domain.Services;
using System.Collections.Generic;

namespace NorroNix.Analytics.AppCenter.Services
{
    internal class EnvironmentInfo : IEnvironmentInfo
    {
        private readonly IOsVersionProvider _osVersionProvider;
        private readonly IAppVersionProvider _appVersionProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnvironmentInfo"/> class.
        /// </summary>
        /// <param name="osVersionProvider">Operating system version provider</param>
        /// <param name="appVersionProvider">Application version provider</param>
        public EnvironmentInfo(
            IOsVersionProvider osVersionProvider,
            IAppVersionProvider appVersionProvider)
        {
            _osVersionProvider = osVersionProvider;
            _appVersionProvider = appVersionProvider;
        }

        /// <inheritdoc/>
        public IDictionary<string, string> GetEnvironmentInfo()
        {
            // A new dictionary is built on every call, so callers such as RecordEvent can add keys
            // to it without affecting later calls.
            return new Dictionary<string, string>
            {
                { "AppVersion", _appVersionProvider.AppVersionString },
                { "AppPlatform", _osVersionProvider.Is64BitProcess ? "x64" : "x86" },
                { "OsVersion", _osVersionProvider.WindowsVersion },
                { "OsPlatform", _osVersionProvider.Is64BitOs ? "x64" : "x86" },
                { "OsRelease", _osVersionProvider.WindowsRelease },
                { "OsLanguage", _osVersionProvider.WindowsLanguage },
            };
        }
    }
}
