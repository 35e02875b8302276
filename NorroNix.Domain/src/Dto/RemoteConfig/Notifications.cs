/*
 * Two remote flags: whether a notification period has started, and whether app use is restricted.
 */
namespace NorroNix.Domain.Dto.RemoteConfig
{
    public class Notifications
    {
        public bool IsNotificationPeriodStarted { get; set; }

        public bool RestrictToUseApp { get; set; }
    }
}
