/*
 * Forwards each IRasApi32 call to its Unicode export in rasapi32.dll. It fills in the native
 * parameters the interface hides: a null reserved string for entry enumeration, and empty
 * device-info pointers and sizes for entry properties. Results come back as the raw status code
 * and are not checked here; callers cast them to RasStatusCode.
 */
using System.Runtime.InteropServices;
using System.Text;
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.Native.Contracts;
using NorroNix.Connections.IKEv2.Ras.Structures;

namespace NorroNix.Connections.IKEv2.Ras.Native;

/// <summary>
/// The Unicode (W) entry points of rasapi32.dll.
/// </summary>
internal class RasApi32 : IRasApi32
{
	/// <summary>
	/// The library is resolved on the first call to any import. If it cannot be loaded, that call
	/// throws DllNotFoundException instead of returning a status code.
	/// </summary>
	private const string Dll = "rasapi32.dll";

	public int RasConnectionNotification(IntPtr rasConn, IntPtr eventHandle, RASCN flags) =>
		RasConnectionNotificationW(rasConn, eventHandle, flags);

	/// <summary>
	/// The notifier delegate is marshalled as a native function pointer. The caller must keep a
	/// reference to it for as long as the dial can still call back, or the garbage collector may
	/// collect it.
	/// </summary>
	public int RasDial(ref RasDialExtensions extensions, string phoneBook, ref RasDialParams parameters,
		int notifierType, RasDialFunc2 notifier, ref IntPtr rasConn) =>
		RasDialW(ref extensions, phoneBook, ref parameters, notifierType, notifier, ref rasConn);

	public int RasEnumConnections(RasConn[] connections, ref int bufferSize, ref int count) =>
		RasEnumConnectionsW(connections, ref bufferSize, ref count);

	public int RasEnumEntries(string phoneBook, RasEntryName[] entries, ref int bufferSize, ref int count) =>
		RasEnumEntriesW(null, phoneBook, entries, ref bufferSize, ref count);

	public int RasGetConnectStatus(IntPtr rasConn, ref RasConnectionStatus status) =>
		RasGetConnectStatusW(rasConn, ref status);

	public int RasGetEntryProperties(string phoneBook, string entryName, ref RasEntry entry, ref int size) =>
		RasGetEntryPropertiesW(phoneBook, entryName, ref entry, ref size, IntPtr.Zero, IntPtr.Zero);

	public int RasGetErrorString(int errorCode, StringBuilder buffer, int size) =>
		RasGetErrorStringW(errorCode, buffer, size);

	public int RasHangUp(IntPtr rasConn) => RasHangUpW(rasConn);

	/// <summary>
	/// The interface takes the entry by value, so ref here points at this method's own copy, and
	/// any change the native call makes to it is not seen by the caller.
	/// </summary>
	public int RasSetEntryProperties(string phoneBook, string entryName, RasEntry entry, int size) =>
		RasSetEntryPropertiesW(phoneBook, entryName, ref entry, size, IntPtr.Zero, 0);

	/// <summary>
	/// CharSet.Unicode matches the W exports, so strings are marshalled as UTF-16 and StringBuilder
	/// buffers are read back as wide characters.
	/// </summary>
	[DllImport(Dll, CharSet = CharSet.Unicode)]
	private static extern int RasConnectionNotificationW(IntPtr hrasconn, IntPtr hEvent, RASCN dwFlags);

	[DllImport(Dll, CharSet = CharSet.Unicode)]
	private static extern int RasDialW(ref RasDialExtensions lpRasDialExtensions, string lpszPhonebook,
		ref RasDialParams lpRasDialParams, int dwNotifierType, RasDialFunc2 lpvNotifier, ref IntPtr lphRasConn);

	[DllImport(Dll, CharSet = CharSet.Unicode)]
	private static extern int RasEnumConnectionsW([In, Out] RasConn[] lprasconn, ref int lpcb, ref int lpcConnections);

	[DllImport(Dll, CharSet = CharSet.Unicode)]
	private static extern int RasEnumEntriesW(string reserved, string lpszPhonebook, [In, Out] RasEntryName[] lprasentryname,
		ref int lpcb, ref int lpcEntries);

	[DllImport(Dll, CharSet = CharSet.Unicode)]
	private static extern int RasGetConnectStatusW(IntPtr hrasconn, ref RasConnectionStatus lprasconnstatus);

	[DllImport(Dll, CharSet = CharSet.Unicode)]
	private static extern int RasGetEntryPropertiesW(string lpszPhonebook, string lpszEntry, ref RasEntry lpRasEntry,
		ref int lpdwEntryInfoSize, IntPtr lpbDeviceInfo, IntPtr lpdwDeviceInfoSize);

	/// <summary>
	/// inBufSize is passed through unchanged, so callers must give the StringBuilder's capacity in
	/// characters for the text to fit.
	/// </summary>
	[DllImport(Dll, CharSet = CharSet.Unicode)]
	private static extern int RasGetErrorStringW(int resourceId, StringBuilder lpszString, int inBufSize);

	[DllImport(Dll, CharSet = CharSet.Unicode)]
	private static extern int RasHangUpW(IntPtr hrasconn);

	[DllImport(Dll, CharSet = CharSet.Unicode)]
	private static extern int RasSetEntryPropertiesW(string lpszPhonebook, string lpszEntry, ref RasEntry lpRasEntry,
		int dwEntryInfoSize, IntPtr lpbDeviceInfo, int dwDeviceInfoSize);
}
