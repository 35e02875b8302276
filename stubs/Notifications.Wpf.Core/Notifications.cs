// Stand-in for the Notifications.Wpf.Core library (not served): shows a notification in the
// NotificationArea control of that name in an open window for its expiration time.
using System.Windows;
using System.Windows.Controls;

namespace Notifications.Wpf.Core;

public enum NotificationType
{
    Information,
    Success,
    Warning,
    Error
}

public class NotificationContent
{
    public string Message { get; set; }

    public NotificationType Type { get; set; }

    public override string ToString() => Message;
}

/// <summary>Shows the content it is handed; place it in a window under a Name.</summary>
public class NotificationArea : ContentControl
{
}

public interface INotificationManager
{
    Task ShowAsync(object content, string areaName = "", TimeSpan? expirationTime = null);
}

public class NotificationManager : INotificationManager
{
    /// <summary>Completes once the notification has expired; nothing is shown without such an area.</summary>
    public async Task ShowAsync(object content, string areaName = "", TimeSpan? expirationTime = null)
    {
        var dispatcher = Application.Current.Dispatcher;
        var area = await dispatcher.InvokeAsync(() => Application.Current.Windows.OfType<Window>()
            .Select(w => w.FindName(areaName)).OfType<NotificationArea>().FirstOrDefault());
        if (area is null)
        {
            return;
        }

        await dispatcher.InvokeAsync(() => area.Content = content);
        await Task.Delay(expirationTime ?? TimeSpan.FromSeconds(5));
        await dispatcher.InvokeAsync(() => area.Content = null);
    }
}
