/*
 * Upgrade dialog window that requests DWM rounded corners on builds 22000 and later once its
 * handle exists.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using NorroNix.Enums;

namespace NorroNix.Views;

public partial class UpgradeDialog : Window
{
	/// <summary>
	/// Each new instance overwrites it with its own handle.
	/// </summary>
	public static IntPtr WindowHandle { get; private set; }


	[DllImport("dwmapi.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
	internal static extern void DwmSetWindowAttribute(
		IntPtr hwnd,
		DWMWINDOWATTRIBUTE attribute,
		ref DWM_WINDOW_CORNER_PREFERENCE pvAttribute,
		uint cbAttribute);


	public UpgradeDialog()
	{
		InitializeComponent();

		// EnsureHandle makes the handle available before the dialog is shown.
		WindowHandle = new WindowInteropHelper(GetWindow(this)).EnsureHandle();


		if (IsWindows11())
		{
			var attribute = DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE;
			var preference = DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_ROUND;
			DwmSetWindowAttribute(WindowHandle, attribute, ref preference, sizeof(uint));
		}
	}

	private static bool IsWindows11() => Environment.OSVersion.Version.Build >= 22000;
}
