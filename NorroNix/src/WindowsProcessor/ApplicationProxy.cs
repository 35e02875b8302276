using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace NorroNix.WindowsProcessor;

/// <summary>
/// Keeps a single running copy and forwards a launch link to it.
/// </summary>
public class ApplicationProxy
{
    /// <summary>
    /// Returns true only for the first instance. A second launch whose first argument is not an
    /// absolute URI returns false and only asks the running copy to come forward.
    /// </summary>
    public bool CreateOrInvoke(string[] args)
    {
        // Kept in a static field so the named mutex stays owned while the process runs.
        _mutex = new Mutex(true, "NorroNix", out var createdNew);

        if (createdNew || 
            args.Length == 0 || 
            !Uri.TryCreate(args[0], UriKind.Absolute, out _))
        {
            if (!createdNew)
            {
                WinApi.PostMessage(WinApi.BroadcastHandle, WinApi.ShowFirstInstanceMessage, 0, 0);
            }

            return createdNew;
        }

        var currentProcess = Process.GetCurrentProcess();
        var processName = "MainView";
        // Matches the running copy by its process name, or by "MainView", and skips the current
        // process.
        var processToInvoke = Process.GetProcesses().FirstOrDefault(
                x => (x.ProcessName == processName || x.ProcessName == currentProcess.ProcessName) && x.Id != currentProcess.Id);
        // With no such process there is no window to hand the link to.
        if (processToInvoke is null)
        {
            return false;
        }

        // MainWindowHandle is 0 while the window is hidden in the tray; the running copy's window is
        // then found by its title, visible or not.
        var handle = processToInvoke.MainWindowHandle;
        var windowProcessId = processToInvoke.Id;
        while (handle == 0 || windowProcessId != processToInvoke.Id)
        {
            handle = WinApi.FindWindowEx(0, handle, null, WinApi.AppName);
            if (handle == 0)
            {
                break;
            }

            WinApi.GetWindowThreadProcessId(handle, out windowProcessId);
        }

        WinApi.SendMessage(handle, string.Join(' ', args));
        return false;
    }

    private static Mutex? _mutex;
}
