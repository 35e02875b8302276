/*
 * Names for two notification areas, spelled exactly like the NotificationArea enum members.
 */
namespace NorroNix.Domain.Constants
{
    public static class NotificationAreaConstant
    {
        public const string WindowArea = "WindowArea";

        public const string DialogWindowArea = "DialogWindowArea";
    }
}
