/*
 * Mutable message with a title, text and a minimized-only display flag.
 */
namespace NorroNix.Domain.Messaging.Messages;

public class ShowTaskBarNotificationMessage : IMessage
{
    public bool ShowOnlyInAppStateMinimized { get; set; }

    public string Message { get; set; }

    public string Title { get; set; }
}
