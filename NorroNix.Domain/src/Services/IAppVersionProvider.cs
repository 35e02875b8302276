using System;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Current app version.
    /// </summary>
    public interface IAppVersionProvider
    {
        /// <summary>
        /// The version of the application in simplified string form.
        /// </summary>
        string AppVersionString { get; }

        /// <summary>
        /// The version of the application.
        /// </summary>
        Version Version { get; }
    }
}
