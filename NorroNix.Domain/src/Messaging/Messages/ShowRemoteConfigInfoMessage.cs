/*
 * Immutable message carrying one flag, fixed at construction, that says whether the notification
 * period has started.
 */
namespace NorroNix.Domain.Messaging.Messages;

public class ShowRemoteConfigInfoMessage : IMessage
{
    public ShowRemoteConfigInfoMessage(bool isNotificationPeriodStarted)
    {
        IsNotificationPeriodStarted = isNotificationPeriodStarted;
    }

    public bool IsNotificationPeriodStarted { get; }
}
