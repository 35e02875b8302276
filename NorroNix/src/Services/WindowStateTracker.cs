/*
 * Keeps one shared Jot tracker that saves each window's position, size and window state when the
 * window closes.
 */
using Jot;
using System.Windows;
using System.Windows.Forms;

namespace NorroNix.Services;

internal class WindowStateTracker
{
    static WindowStateTracker()
    {
        Tracker = new Tracker();

        Tracker.Configure<Window>()
            .Id(w => w.Name, SystemInformation.VirtualScreen.Size)
            .Properties(w => new { w.Top, w.Left, w.Width, w.Height, w.WindowState })
            .PersistOn(nameof(Window.Closing))
            .StopTrackingOn(nameof(Window.Closing));
    }

    public static Tracker Tracker { get; }
}
