/*
 * Sign-out dialog window that, on Windows 11 builds (22000 and later), asks DWM for rounded
 * corners right after its components load.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Services;
using NorroNix.Enums;
using NorroNix.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace NorroNix.Views;

public partial class SignOutDialog : Window
{
	/// <summary>
	/// Reassigned by each new instance, so it holds the most recently constructed dialog's handle.
	/// </summary>
	public static IntPtr WindowHandle { get; private set; }


	[DllImport("dwmapi.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
	internal static extern void DwmSetWindowAttribute(
		IntPtr hwnd,
		DWMWINDOWATTRIBUTE attribute,
		ref DWM_WINDOW_CORNER_PREFERENCE pvAttribute,
		uint cbAttribute);


	public SignOutDialog()
	{
		InitializeComponent();

		// EnsureHandle creates the native window early so the DWM call can run before the dialog
		// is shown.
		WindowHandle = new WindowInteropHelper(GetWindow(this)).EnsureHandle();


		if (IsWindows11())
		{
			var attribute = DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE;
			var preference = DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_ROUND;
			// PreserveSig = false makes a failing HRESULT surface as an exception.
			DwmSetWindowAttribute(WindowHandle, attribute, ref preference, sizeof(uint));
		}
	}

	private static bool IsWindows11() => Environment.OSVersion.Version.Build >= 22000;
}
