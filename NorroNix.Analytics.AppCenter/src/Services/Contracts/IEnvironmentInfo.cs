using System.Collections.Generic;

namespace NorroNix.Analytics.AppCenter.Services.Contracts
{
    internal interface IEnvironmentInfo
    {
        /// <summary>
        /// Collects environment information for logging purposes.
        /// </summary>
        /// <returns>Environment info.</returns>
        IDictionary<string, string> GetEnvironmentInfo();
    }
}
