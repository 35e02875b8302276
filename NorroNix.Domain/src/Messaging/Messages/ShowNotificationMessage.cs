/*
 * Message whose target area is fixed through the primary constructor, while the success flag and
 * text stay settable.
 */
using NorroNix.Domain.Enums;

namespace NorroNix.Domain.Messaging.Messages;

public class ShowNotificationMessage(NotificationArea notificationAreaName) : IMessage
{
    public bool IsSuccess { get; set; }

    public string Message { get; set; }

    public NotificationArea NotificationAreaName { get; } = notificationAreaName;
}
