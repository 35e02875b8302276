using System;
using System.Windows.Forms;

namespace NorroNix.WindowsProcessor;

/// <summary>
/// A hidden top-level native window that hands every message it receives to WndProcCalled, so a
/// broadcast such as WinApi.ShowFirstInstanceMessage reaches the running instance.
/// </summary>
public class SpongeBobWindow : NativeWindow
{
    public SpongeBobWindow() => CreateHandle(new CreateParams());

    public event EventHandler<Message> WndProcCalled;

    protected override void WndProc(ref Message m)
    {
        WndProcCalled?.Invoke(this, m);
        base.WndProc(ref m);
    }
}
