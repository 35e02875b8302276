/*
 * Declares the Win32 and power-management functions the client calls through P/Invoke, along with
 * the window-message ids it shares with other processes. Text passes between processes as
 * WM_COPYDATA. SendMessage(nint, string) packs a string into a COPYDATASTRUCT for another window,
 * and GetMessage reads it back out of lParam in the receiving window's message handler.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using NorroNix.Enums;

namespace NorroNix.WindowsProcessor;

public static class WinApi
{
    public const string AppName = "NorroNix";
    /// <summary>
    /// RegisterWindowMessage returns the same id for the same string in every process of the
    /// session, so sender and receiver agree on this value. It is set once, at type initialization.
    /// </summary>
    public static readonly int ShowFirstInstanceMessage = RegisterWindowMessage($"ShowFirstInstanceMessage|{AppName}");
    public const int WM_COPYDATA = 0x004A;

    /// <summary>
    /// 0xffff is HWND_BROADCAST: a message posted to it goes to all top-level windows.
    /// </summary>
    public static nint BroadcastHandle => new(0xffff);


    public static int ReactivationMessage => RegisterWindowMessage("WM_SHOWME");
    public delegate int DeviceNotifyCallbackRoutine(nint context, PowerStates state, nint setting);
    public struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
    {
        public DeviceNotifyCallbackRoutine Callback;
        public nint Context;
    }


    [DllImport("dwmapi.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
    internal static extern void DwmSetWindowAttribute(nint hwnd, DWMWINDOWATTRIBUTE attribute, ref DWM_WINDOW_CORNER_PREFERENCE pvAttribute, uint cbAttribute);

    [DllImport("user32")]
    public static extern bool PostMessage(nint hwnd, int msg, nint wparam, nint lparam);


    [DllImport("user32")]
    public static extern int RegisterWindowMessage(string message);

    [DllImport("user32.dll")]
    public static extern bool SetForegroundWindow(nint hWnd);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    public static extern nint FindWindowEx(nint parent, nint childAfter, string? className, string windowName);

    [DllImport("user32.dll")]
    public static extern uint GetWindowThreadProcessId(nint hWnd, out int processId);

    [DllImport("User32.dll", SetLastError = true)]
    private static extern int SendMessage(nint hWnd, int Msg, nint wParam, ref COPYDATASTRUCT lParam);
    [DllImport("Powrprof.dll", SetLastError = true)]
    public static extern uint PowerRegisterSuspendResumeNotification(uint flags, ref DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS recipient, ref nint registrationHandle);


    [DllImport("Powrprof.dll", SetLastError = true)]
    public static extern int PowerSettingUnregisterNotification(nint registrationHandle);

    [DllImport("Powrprof.dll", SetLastError = true)]
    public static extern uint PowerUnregisterSuspendResumeNotification(nint registrationHandle);

    private struct COPYDATASTRUCT
    {
        public nint dwData;
        public int cbData;
        [MarshalAs(UnmanagedType.LPWStr)] public string lpData;
    }


    /// <summary>
    /// Returns null for any other message, or when the structure cannot be read from lParam.
    /// </summary>
    public static string? GetMessage(int message, nint lParam)
    {
        if (message != WM_COPYDATA) return null;

        try
        {
            return Marshal.PtrToStructure<COPYDATASTRUCT>(lParam).lpData;
        }
        catch
        {
            return null;
        }
    }


    public static void SendMessage(nint hwnd, string message)
    {
        // cbData counts the UTF-16 bytes plus two for the terminating null: "ab" is 4 bytes, so
        // cbData is 6.
        var messageBytes = Encoding.Unicode.GetBytes(message);
        var copyData = new COPYDATASTRUCT
        {
            dwData = IntPtr.Zero,
            lpData = message,
            cbData = messageBytes.Length + 2
        };
        // The result is whatever the receiving window procedure returns. Any nonzero result is
        // turned into a Win32Exception built from the last error.
        if (SendMessage(hwnd, WM_COPYDATA, IntPtr.Zero, ref copyData) != 0)
            throw new Win32Exception(Marshal.GetLastWin32Error());
    }
}
