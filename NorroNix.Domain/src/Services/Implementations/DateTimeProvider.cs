/*
 * Reads the system clock behind IDateTimeProvider: Now and IsFirstDayOfTheMonth use local time,
 * UtcNow and Timestamp use UTC, and Unix seconds convert back to local time.
 */
namespace NorroNix.Domain.Services.Implementations;

internal class DateTimeProvider : IDateTimeProvider
{
    public DateTime Now() => DateTime.Now;

    public bool IsFirstDayOfTheMonth() => DateTime.Now.Day == 1;

    public DateTime UtcNow() => DateTime.UtcNow;

    public long Timestamp() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    public DateTime UnixTimeStampToDateTime(long unixTimeStamp) =>
        DateTimeOffset.FromUnixTimeSeconds(unixTimeStamp).LocalDateTime;
}
