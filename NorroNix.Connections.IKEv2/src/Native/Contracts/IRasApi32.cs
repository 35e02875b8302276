/*
 * Lists the rasapi32 calls the services use, expressed in managed types, so services reach the
 * native library only through this injected interface. Handles travel as IntPtr. Sized calls pass
 * byte counts by ref so the native side can report the size it needs.
 */
using System.Runtime.InteropServices;
using System.Text;
using NorroNix.Connections.IKEv2.Ras.Enums;
using NorroNix.Connections.IKEv2.Ras.Structures;

namespace NorroNix.Connections.IKEv2.Ras.Native.Contracts;

/// <summary>
/// The rasapi32 calls; each returns the native status code (see RasStatusCode).
/// </summary>
internal interface IRasApi32
{
	int RasConnectionNotification(IntPtr rasConn, IntPtr eventHandle, RASCN flags);

	int RasDial(ref RasDialExtensions extensions, string phoneBook, ref RasDialParams parameters, int notifierType,
		RasDialFunc2 notifier, ref IntPtr rasConn);

	/// <summary>
	/// bufferSize is in bytes. On BufferTooSmall the call writes back the size it needs, and
	/// RasEnumConnections retries with a larger array.
	/// </summary>
	int RasEnumConnections([In, Out] RasConn[] connections, ref int bufferSize, ref int count);

	int RasEnumEntries(string phoneBook, [In, Out] RasEntryName[] entries, ref int bufferSize, ref int count);

	int RasGetConnectStatus(IntPtr rasConn, ref RasConnectionStatus status);

	int RasGetEntryProperties(string phoneBook, string entryName, ref RasEntry entry, ref int size);

	int RasGetErrorString(int errorCode, StringBuilder buffer, int size);

	int RasHangUp(IntPtr rasConn);

	int RasSetEntryProperties(string phoneBook, string entryName, RasEntry entry, int size);
}
