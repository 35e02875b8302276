/*
 * Enum counterpart of NotificationAreaConstant, with identical member names.
 */
namespace NorroNix.Domain.Enums
{
    public enum NotificationArea
    {
        WindowArea,

        DialogWindowArea
    }
}
