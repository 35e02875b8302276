/*
 * Shows a taskbar notification; the text argument comes before the title.
 */
using Microsoft.Toolkit.Uwp.Notifications;

namespace NorroNix.Services
{
    public interface IToastContentBuilder
    {
        void ShowTaskBarNotification(string text, string title);
    }
}
