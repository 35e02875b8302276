/*
 * Code-behind for the main window: it restores and saves window geometry through AppState, hooks
 * the native message loop, and restores the window from the tray, toast notifications and other
 * native messages. Launch arguments forwarded through that hook are split on spaces, and the first
 * token is sent on the message bus as a CheckForLaunchUriAction. Dragging switches ResizeMode to
 * NoResize, and the preview mouse-up handler switches it back. Closing is cancelled and turned
 * into a QuitApplicationCommand. The constructor must create the handle before the Windows 11
 * rounded-corner request, because that request reads WindowHandle.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using NorroNix.Connections.Data;
using NorroNix.Domain.Messaging;
using NorroNix.Domain.Messaging.Commands;
using NorroNix.Domain.Services;
using NorroNix.Enums;
using NorroNix.Extensions;
using NorroNix.Properties;
using NorroNix.Shield;
using NorroNix.WindowsProcessor;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Uwp.Notifications;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;

namespace NorroNix.Views
{
	public partial class MainView : Window
	{
		/// <summary>
		/// Set once in RegisterWndProcCallback; HandleMessages ignores any message whose handle
		/// differs, and SetWindowAttributes passes it to DWM.
		/// </summary>
		public static IntPtr WindowHandle { get; private set; }

		private readonly IMessageBus _messageBus;
		private readonly IVpnConnectionManager _vpnConnectionManager;

		public MainView(IMessageBus messageBus, IVpnConnectionManager vpnConnectionManager)
		{
			_messageBus = messageBus;
			_vpnConnectionManager = vpnConnectionManager;
			
			InitializeComponent();

			// Must come before SetWindowAttributes, which uses the WindowHandle this call assigns.
			RegisterWndProcCallback();
			SetWindowAttributes();
			
			var notificationWindow = new SpongeBobWindow();
			// Only ShowFirstInstanceMessage has an effect in ProcessMessage; other messages from
			// this window are dropped.
			notificationWindow.WndProcCalled += (s, e) => { ProcessMessage(e); };
			
			ToastNotificationManagerCompat.OnActivated += ToastNotificationManagerCompat_OnActivated;

			App.ServiceProvider.GetRequiredService<IPowerManagementService>().Register();
		}

		/// <summary>
		/// Compares the OS build number: build 19045 gives false, 22621 gives true.
		/// </summary>
		private static bool IsWindows11() => Environment.OSVersion.Version.Build >= 22000;

		private void AtlasTaskBarIcon_OnTrayMouseDoubleClick(object sender, RoutedEventArgs e)
		{
			ShowWindowStateNormal();
		}

		/// <summary>
		/// A click on the tray icon opens the quick-connect popup; the binding passes it to
		/// IsQuickConnectPopupOpen.
		/// </summary>
		private void AtlasTaskBarIcon_OnTrayLeftMouseUp(object sender, RoutedEventArgs e)
		{
			QuickConnectPopup.IsOpen = true;
		}

		#region Regular window movement

		/// <summary>
		/// Locks resizing before DragMove; MainView_OnPreviewMouseLeftButtonUp unlocks it. DragMove
		/// throws when the left button is not pressed, and that exception is swallowed here.
		/// </summary>
		private void DragMoveWindow()
		{
			try
			{
				if (ResizeMode != ResizeMode.NoResize)
				{
					ResizeMode = ResizeMode.NoResize;
					UpdateLayout();
				}

				// Workaround for rare drag issue when double click makes window smaller
				DragMove();
			}
			catch (Exception)
			{
				// intentional no action taken
			}
		}

		private void MainView_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DragMoveWindow();
			// Marks the press handled so it does not bubble further once the drag has run.
			e.Handled = true;
		}

		/// <summary>
		/// Sequential layout keeps X before Y in memory, as native callers expect.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct Point
		{
			public int X;
			public int Y;

			public Point(int x, int y)
			{
				X = x;
				Y = y;
			}
		}

		#endregion

		#region single instance app
		/// <summary>
		/// Window procedure hook added in RegisterWndProcCallback; it always returns IntPtr.Zero.
		/// The reactivation message restores the window but still falls through to
		/// WinApi.GetMessage. handled becomes true only when GetMessage yields a string, e.g. "a b"
		/// leads to HandleParameter receiving ["a","b"].
		/// </summary>
		private IntPtr HandleMessages(IntPtr handle, int message, IntPtr wParameter, IntPtr lParameter, ref bool handled)
		{
			if (handle != WindowHandle)
			{
				return IntPtr.Zero;
			}

			if(message == WinApi.ReactivationMessage)
			{
				ShowWindowStateNormal();
			}

			var args = WinApi.GetMessage(message, lParameter);
				
			if (args == null)
				return IntPtr.Zero;
			
			if (Application.Current.MainWindow == null)
				return IntPtr.Zero;

			// A minimized main window is restored before it is brought to the foreground.
			if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
				Application.Current.MainWindow.WindowState = WindowState.Normal;
					
			WinApi.SetForegroundWindow(new WindowInteropHelper(Application.Current.MainWindow).Handle);
			// Split on single spaces; an empty string gives one empty element, which still passes
			// HandleParameter's length check.
			string[] parts = args.Split(' ');
			
			HandleParameter(parts);

			handled = true;
			return IntPtr.Zero;
		}

		private void HandleParameter(string[] args)
		{
			// Does nothing unless the application's main window is a MainView and at least one
			// argument exists.
			if (Application.Current?.MainWindow is not MainView || args is null || args.Length <= 0)
				return;
			
			// Fire-and-forget: the task is discarded, so its failures are not observed here.
			_ = _messageBus.HandleAsync(new CheckForLaunchUriAction(args[0]));
		}

		/// <summary>
		/// Saves geometry, then cancels the close; the quit command on the bus governs shutdown.
		/// </summary>
		private async void MainView_OnClosing(object? sender, CancelEventArgs e)
		{
			AppState.Default.Top = Top;
			AppState.Default.Left = Left;
			AppState.Default.Height = Height;
			AppState.Default.Width = Width;
			AppState.Default.Save();
			// Must be set before the await, since WPF reads Cancel as soon as the handler returns
			// at its first await.
			e.Cancel = true;
			await _messageBus.HandleAsync(new QuitApplicationCommand());
		}

		private void MainView_OnInitialized(object? sender, EventArgs e)
		{
			Top = AppState.Default.Top;
			Left = AppState.Default.Left;
			Height = AppState.Default.Height;
			Width = AppState.Default.Width;
			
			// This means the app started for the first time, no configuration. Start should start in the center
			if (Height == 0)
			{
				WindowStartupLocation = WindowStartupLocation.CenterScreen;
				
				// First start falls back to the XAML minimum size.
				Width = MinWidth;
				Height = MinHeight;
			}
		}
		private void MainView_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Undoes the NoResize set by DragMoveWindow once the button is released.
			if (ResizeMode == ResizeMode.NoResize)
			{
				ResizeMode = ResizeMode.CanResize;
				UpdateLayout();
			}
		}

		#endregion

		#region xaml events

		private void QuickConnectPopup_OnOpened(object? sender, EventArgs e)
		{
			QuickConnectPopup.UpdateDefaultStyle();
		}
		
		/// <summary>
		/// Always activates; the window state is restored only when it is minimized.
		/// </summary>
		private void Open(object sender, RoutedEventArgs e)
		{
			Activate();

			if (WindowState != WindowState.Minimized)
				return;

			ShowWindowStateNormal();
		}

		#endregion

		private void RegisterWndProcCallback()
		{
			// EnsureHandle creates the native window before it is shown, so the hook and DWM call
			// work inside the constructor.
			WindowHandle = new WindowInteropHelper(GetWindow(this)).EnsureHandle();
			var source = HwndSource.FromHwnd(WindowHandle);
			// If FromHwnd returns null, no hook is added and HandleMessages never runs.
			source?.AddHook(HandleMessages);
		}

		private void SetWindowAttributes()
		{
			if (!IsWindows11())
				return;
			
			var attribute = DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE;
			var preference = DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_ROUND;
			// Passes sizeof(uint) as the size of the corner-preference value DWM reads.
			WinApi.DwmSetWindowAttribute(WindowHandle, attribute, ref preference, sizeof(uint));
		}

		/// <summary>
		/// Returns quietly when the application's main window is not a MainView; errors are logged,
		/// not rethrown.
		/// </summary>
		private void ShowWindowStateNormal()
		{
			try
			{
				if (Application.Current.MainWindow is not MainView)
				{
					return;
				}
				
				Show();

				WindowState = WindowState.Normal;
				Activate();
			}
			catch (Exception e)
			{
				App.ServiceProvider.GetRequiredService<ILogger<MainView>>().LogError($"Unexpected error occurred when closing application: {e.Message}");
			}
		}
		
		private void ToastNotificationManagerCompat_OnActivated(ToastNotificationActivatedEventArgsCompat e)
		{
			// Toast clicked.
			Application.Current.Dispatcher.Invoke(() =>
				{
					if (WindowState != WindowState.Minimized)
						return;

					ShowWindowStateNormal();
				}
			);
		}

		private void ProcessMessage(System.Windows.Forms.Message message)
		{
			if (message.Msg != WinApi.ShowFirstInstanceMessage)
			{
				return;
			}

			// Only activates; unlike Open, it does not restore a minimized window.
			Activate();
		}
	}
}
