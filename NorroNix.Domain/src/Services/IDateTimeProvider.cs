using System;

namespace NorroNix.Domain.Services
{
    /// <summary>
    /// Provides access to date and time, which can be overwritten for testing purposes.
    /// </summary>
    public interface IDateTimeProvider
    {
        /// <summary>
        /// Local time; use UtcNow to compare across time zones.
        /// </summary>
        DateTime Now();

        /// <summary>
        /// Indicates whether new month has started.
        /// </summary>
        bool IsFirstDayOfTheMonth();

        DateTime UtcNow();

        /// <summary>
        /// Unix timestamp for the current time.
        /// </summary>
        long Timestamp();

        DateTime UnixTimeStampToDateTime(long unixTimeStamp);
    }
}
